/*
 * Lets the user draw a shape on the map and then selects the graphics inside it. StartSelection
 * installs a sketch input handler for the chosen shape; when the sketch completes, Select removes
 * the handler and asks the map widget to select within the geometry. A freehand line is first
 * turned into a polygon by using each path as a ring. Deactivate drops any sketch still in
 * progress.
 */
using System.Threading;
using ESRI.ArcGIS.AppCore.InputHandlers;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Select
{
    /// <summary>
    /// Selects the features of the map's selectable layers inside a drawn rectangle, circle or
    /// freehand polygon. One shape is drawn per StartSelection.
    /// </summary>
    internal class SelectToolViewModel : MapToolViewModel
    {
        private SelectShapeTool _shapeTool;

        public SelectToolViewModel(MapWidgetViewModel mapWidget, SelectTool tool)
            : base(mapWidget, tool)
        {
        }

        public SelectShapeTool ShapeTool
        {
            get { return _shapeTool; }
            set { SetProperty(ref _shapeTool, value, "ShapeTool"); }
        }

        public void StartSelection(SelectShapeTool shapeTool)
        {
            ShapeTool = shapeTool;
            // Circle and FreehandPolygon get their own sketches; any other value falls to the
            // rectangle sketch.
            switch (shapeTool)
            {
                case SelectShapeTool.Circle:
                    MapWidget.InputHandler = new SketchCircle(Select);
                    break;
                case SelectShapeTool.FreehandPolygon:
                    // The freehand handler yields a line, so it is wrapped into a polygon before
                    // selecting.
                    MapWidget.InputHandler = new FreehandLineInputHandler(line => Select(ToPolygon(line)));
                    break;
                default:
                    MapWidget.InputHandler = new SketchRectangle(Select);
                    break;
            }
        }

        private static Polygon ToPolygon(Polyline line)
        {
            // Each path becomes a ring unchanged and is not closed here; for example, a 20-point
            // path gives a 20-point ring.
            var polygon = new Polygon { SpatialReference = line.SpatialReference };
            foreach (var path in line.Paths)
                polygon.Rings.Add(path);
            return polygon;
        }

        private async void Select(Geometry geometry)
        {
            // Cleared first, so the sketch ends after one shape even when no geometry arrives.
            MapWidget.InputHandler = null;
            if (geometry != null)
                await MapWidget.SelectGraphics(geometry, CancellationToken.None);
        }

        /// <summary>
        /// Removes a sketch still in progress, so no shape can be drawn after the tool is left.
        /// </summary>
        public override void Deactivate()
        {
            if (MapWidget.InputHandler != null)
                MapWidget.InputHandler = null;
        }
    }
}
