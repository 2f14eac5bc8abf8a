using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Directions
{
    /// <summary>
    /// The directions map tool: opens the directions toolbar on the map.
    /// </summary>
    internal class DirectionsViewModel : MapToolViewModel
    {
        public DirectionsViewModel(MapWidgetViewModel mapWidget, DirectionsTool tool)
            : base(mapWidget, tool)
        {
        }

        public void GetDirections()
        {
            if (!(MapWidget.Toolbar is DirectionsToolbarViewModel))
                MapWidget.Toolbar = new DirectionsToolbarViewModel(MapWidget, (DirectionsTool)Tool);
        }
    }
}
