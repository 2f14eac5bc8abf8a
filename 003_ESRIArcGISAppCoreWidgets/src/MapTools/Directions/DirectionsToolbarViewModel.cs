using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Directions
{
    /// <summary>
    /// Toolbar showing the route of the map's directions tool; closing it restores the map's own toolbar.
    /// The start, end and route live on the directions tool, so a new toolbar shows what an earlier one set.
    /// </summary>
    internal class DirectionsToolbarViewModel : ViewModel, IScreen
    {
        public DirectionsToolbarViewModel(MapWidgetViewModel mapWidget, DirectionsTool tool)
        {
            MapWidget = mapWidget;
            Tool = tool;
            var shown = mapWidget.Toolbar as DirectionsToolbarViewModel;
            Directions = mapWidget.DefaultToolbar.Tools.OfType<DirectionsViewModel>().FirstOrDefault(t => t.Tool == tool)
                ?? (shown != null ? shown.Directions : new DirectionsViewModel(mapWidget, tool));
        }

        public MapWidgetViewModel MapWidget { get; private set; }

        public DirectionsTool Tool { get; private set; }

        public DirectionsViewModel Directions { get; private set; }

        public void SetFromLocation(MapPoint location)
        {
            Directions.SetFromLocation(location);
        }

        public void SetToLocation(MapPoint location)
        {
            Directions.SetToLocation(location);
        }

        public void ClearResult()
        {
            Directions.ClearResult();
        }

        public void Close()
        {
            Directions.ClearResult();
            MapWidget.Toolbar = null;
        }

        public void Activate()
        {
        }

        public void Deactivate()
        {
        }
    }
}
