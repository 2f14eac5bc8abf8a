using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Directions
{
    /// <summary>
    /// Toolbar holding the start and end of a route; closing it restores the map's own toolbar.
    /// </summary>
    internal class DirectionsToolbarViewModel : ViewModel, IScreen
    {
        private MapPoint _from;
        private MapPoint _to;

        public DirectionsToolbarViewModel(MapWidgetViewModel mapWidget, DirectionsTool tool)
        {
            MapWidget = mapWidget;
            Tool = tool;
        }

        public MapWidgetViewModel MapWidget { get; private set; }

        public DirectionsTool Tool { get; private set; }

        public MapPoint From
        {
            get { return _from; }
            private set { SetProperty(ref _from, value, "From"); }
        }

        public MapPoint To
        {
            get { return _to; }
            private set { SetProperty(ref _to, value, "To"); }
        }

        public void SetFromLocation(MapPoint location)
        {
            From = location;
        }

        public void SetToLocation(MapPoint location)
        {
            To = location;
        }

        public void ClearResult()
        {
            From = null;
            To = null;
        }

        public void Close()
        {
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
