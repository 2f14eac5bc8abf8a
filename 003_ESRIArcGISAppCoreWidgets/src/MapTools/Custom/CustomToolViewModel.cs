using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Custom
{
    /// <summary>
    /// An add-in map tool on the toolbar: its adapter is handed the map widget, and activation and
    /// configuration go to the adapter.
    /// </summary>
    internal class CustomToolViewModel : MapToolViewModel
    {
        public CustomToolViewModel(MapWidgetViewModel mapWidget, CustomTool tool)
            : base(mapWidget, tool)
        {
            Adapter.MapWidget = mapWidget;
        }

        public IMapToolAdapter Adapter
        {
            get { return ((CustomTool)Tool).Adapter; }
        }

        public FrameworkElement Visual
        {
            get { return Adapter.Visual; }
        }

        public override void Activate()
        {
            Adapter.Activate();
        }

        public override void Deactivate()
        {
            Adapter.Deactivate();
        }

        public override bool CanConfigure
        {
            get { return Adapter.CanConfigure; }
        }

        public override bool Configure(ViewModel owner)
        {
            return Adapter.Configure(owner);
        }
    }
}
