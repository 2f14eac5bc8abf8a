/*
 * Lets the host put an add-in IMapTool on a map widget's toolbar. The tool object itself is the
 * visual. Setting MapWidget tells the tool which widget it serves by id. Activation, deactivation
 * and configuration are passed straight through to the tool, with the owner view model turned into
 * its window.
 */
using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;

namespace ESRI.ArcGIS.OperationsDashboard.Adapters
{
    /// <summary>
    /// Lets the host put an add-in IMapTool on a map widget's toolbar.
    /// </summary>
    class MapToolAdapter : AppCore.Widgets.IMapToolAdapter
    {
        private readonly IMapTool _tool;

        public MapToolAdapter(IMapTool tool)
        {
            _tool = tool;
        }

        public FrameworkElement Visual
        {
            // The as-cast yields null for a tool that is not a FrameworkElement.
            get { return _tool as FrameworkElement; }
        }

        private MapWidgetViewModel _mapWidget;

        // The tool is told which map widget it works on.
        public MapWidgetViewModel MapWidget
        {
            get { return _mapWidget; }
            set
            {
                _mapWidget = value;
                // Clearing the widget also clears the tool's id; a widget whose Id is "map1" sets
                // MapWidgetId to "map1".
                _tool.MapWidgetId = value == null ? null : value.Id;
            }
        }

        public void Activate()
        {
            _tool.OnActivated();
        }

        public void Deactivate()
        {
            _tool.OnDeactivated();
        }

        public bool CanConfigure
        {
            get { return _tool.CanConfigure; }
        }

        public bool Configure(ViewModel owner)
        {
            // DialogManager finds the window of the owner view model, so the tool's dialog opens
            // over it.
            return _tool.Configure(DialogManager.FindWindow(owner));
        }
    }
}
