using System;
using System.Windows.Input;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.AppCore.Mapping;

namespace ESRI.ArcGIS.AppCore.InputHandlers
{
    /// <summary>
    /// Mouse input handler that returns a polyline geometry represented by the user mouse clicks. The input handler
    /// also draws a double headed arrow at the final vertex of the paths.
    /// </summary>
    internal class PolylineArrowInputHandler : InputHandler
    {
        /// <summary>
        /// Multiplying an angle in radians by this gives degrees, e.g. π/2 becomes 90.
        /// </summary>
        private const double radiansToDegrees = 360.0 / (Math.PI * 2);

        /// <summary>
        /// A delegate used to return the new polyline instance or null if the input handler was cancelled.
        /// </summary>
        private readonly Action<Polyline> _completeAction;

        /// <summary>
        /// The graphics used as feedback to the user between mouse interactions.
        /// </summary>
        private GraphicsLayer _graphicsLayer;

        /// <summary>
        /// The current polyline geometry.
        /// </summary>
        private Graphic _graphic;

        /// <summary>
        /// Mouse down point used to track multiple mouse positions.
        /// </summary>
        private System.Windows.Point _click;

        /// <summary>
        /// MouseUp event is only processed when the mouse has not moved since the last MouseDown.
        /// </summary>
        private bool _mouseMoved;

        /// <summary>
        /// The spatial reference used to create the polyline.
        /// </summary>
        private SpatialReference _spatialReference;

        /// <summary>
        /// The map used by the input handler.
        /// </summary>
        private Map _map;

        /// <summary>
        /// True while a finished polyline is being simplified; input is ignored until it is handed over.
        /// </summary>
        private bool _isCompleting;

        /// <summary>
        /// Initializes a new instance of the <see cref="PolylineArrowInputHandler"/> class.
        /// </summary>
        /// <param name="completeAction">A delegate used when the polyline is complete or cancelled.</param>
        public PolylineArrowInputHandler(Action<Polyline> completeAction)
        {
            _completeAction = completeAction;
            Symbol = new SimpleLineSymbol
            {
                Color = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue),
                Width = 2
            };
        }

        /// <summary>
        /// Gets or sets the polyline symbol used while creating the polyline feedback.
        /// </summary>
        /// <value>
        /// The polyline symbol graphic.
        /// </value>
        public Symbol Symbol { get; set; }

        /// <summary>
        /// Adds the input handler to the parent <see cref="IMapScreen"/>.
        /// </summary>
        /// <param name="mapScreen">The mapScreen instance.</param>
        public override void Attach(IMapScreen mapScreen)
        {
            _map = mapScreen.Map;

            mapScreen.Map.MouseMove += map_MouseMove;
            mapScreen.Map.MouseLeftButtonDown += map_MouseLeftButtonDown;
            mapScreen.Map.MouseLeftButtonUp += map_MouseLeftButtonUp;
            mapScreen.Map.KeyDown += map_KeyDown;

            _graphicsLayer = MappingUtils.CreateFeedbackLayer(mapScreen.Map);
            _spatialReference = mapScreen.Map.SpatialReference.Clone();
        }

        /// <summary>
        /// Removes the input handler from the parent <see cref="IMapScreen"/>.
        /// </summary>
        /// <param name="mapScreen">The mapScreen instance.</param>
        public override void Detach(IMapScreen mapScreen)
        {
            mapScreen.Map.MouseMove -= map_MouseMove;
            mapScreen.Map.MouseLeftButtonDown -= map_MouseLeftButtonDown;
            mapScreen.Map.MouseLeftButtonUp -= map_MouseLeftButtonUp;
            mapScreen.Map.KeyDown -= map_KeyDown;

            // The feedback layer is removed even if a line is only partly drawn. _completeAction
            // is not invoked here.
            mapScreen.Map.Layers.Remove(_graphicsLayer);
            _map = null;
        }

        private void map_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape && !_isCompleting)
            {
                e.Handled = true;
                // Cancelling removes the preview and reports null to the caller.
                _graphicsLayer.Graphics.Remove(_graphic);
                _completeAction.Invoke(null);
                _graphic = null;
            }
        }

        // double click is only produced when the MouseDown point is the same as the previous MouseDown point
        private void map_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _mouseMoved = false;
            var mapView = sender as Map;
            var point = e.GetPosition(mapView);
            // A second press at exactly the same screen position while a line is in progress is
            // treated as a double-click that finishes the line.
            if ((point == _click) && (_graphic != null) && !_isCompleting)
            {
                // Setting this blocks the MouseUp that follows, so finishing the line does not add
                // another vertex.
                _mouseMoved = true;
                e.Handled = true;
                var pathPoints = ((Polyline)_graphic.Geometry).Paths[0];
                // Removes the vertex that follows the mouse, which sits on the last clicked point
                // once the mouse has stopped.
                pathPoints.RemoveAt(pathPoints.Count - 1);

                var pl = _graphic.Geometry as Polyline;
                // Path 1 holds only the arrowhead. It is removed before a new one is added so that
                // there is never more than one arrow.
                if (pl.Paths.Count == 2) { pl.Paths.RemoveAt(1); }
                PointCollection arrow = null;
                // The arrow follows the last segment that remains after the trailing tracking
                // vertex is removed, so it points along the final edge the user actually placed.
                if (pl.Paths[0].Count >= 2) { arrow = CalculateArrow(pl.Paths[0][pl.Paths[0].Count - 2], pl.Paths[0][pl.Paths[0].Count - 1]); }
                if (arrow != null) { pl.Paths.Add(arrow); }

                CompletePolyline();
            }
            _click = point;
        }

        private void map_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _mouseMoved = true;

            var mapView = sender as Map;
            var mapPoint = mapView.ScreenToMap(e.GetPosition(mapView));

            UpdateLastVertex(mapPoint);
        }

        private void map_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Any move after MouseDown, including a pan drag, means this release does not add a
            // vertex.
            if (_mouseMoved || _isCompleting) { return; }

            var mapView = sender as Map;
            var mapPoint = mapView.ScreenToMap(e.GetPosition(mapView));

            AddVertex(mapPoint);
        }

        private async void CompletePolyline()
        {
            // Only complete when a MouseDown event has created a partial polyline.
            _graphicsLayer.Graphics.Remove(_graphic);

            // The geometry is given the map's spatial reference as it was cloned at Attach time,
            // before it is simplified.
            _graphic.Geometry.SpatialReference = _spatialReference;
            _isCompleting = true;
            var geometry = await Simplify(_graphic);

            // The caller receives the simplified geometry, and it still includes the arrow path.
            _completeAction.Invoke((Polyline)geometry);

            _graphic = null;
            _isCompleting = false;
        }

        private void UpdateLastVertex(MapPoint mapPoint)
        {
            if (_graphic == null || _isCompleting) { return; }

            var pl = _graphic.Geometry as Polyline;
            pl.Paths[0][pl.Paths[0].Count - 1] = mapPoint;
            // The arrow is rebuilt on every move so that it stays on the segment that ends at the
            // cursor.
            if (pl.Paths.Count == 2) { pl.Paths.RemoveAt(1); }
            // Count - 2 is the last clicked vertex. Count - 1 is the cursor, so the arrow points
            // along the segment being drawn.
            var arrow = CalculateArrow(pl.Paths[0][pl.Paths[0].Count - 2], mapPoint);
            if (arrow != null) { pl.Paths.Add(arrow); }
        }

        private PointCollection CalculateArrow(MapPoint mapPt1, MapPoint mapPt2)
        {
            double dx = mapPt2.X - mapPt1.X;
            double dy = mapPt2.Y - mapPt1.Y;
            double ds = Math.Sqrt(dx*dx + dy*dy);
            // Two equal points give no direction. Dividing by zero would give NaN coordinates, so
            // no arrow is drawn.
            if (ds == 0) { return null; }
            // Resolution is map units per screen pixel, so at a resolution of 2 the arrow is 30
            // map units long whatever the zoom.
            double arrowLength = _map.Resolution * 15; //Converting 15 px into map units
            // This rescales the segment to a vector of arrowLength in the same direction. For
            // example, (3,4) with a length of 10 becomes (6,8).
            dx = dx / ds * arrowLength;
            dy = dy / ds * arrowLength;

            var arrow = new PointCollection();
            // The barbs sit one arrow length back from the tip, offset sideways by the
            // perpendicular (-dy, dx) and (dy, -dx). Each one makes a 45 degree angle with the
            // line.
            arrow.Add(new MapPoint(mapPt2.X - dx - dy, mapPt2.Y - dy + dx));
            arrow.Add(mapPt2.Clone());
            arrow.Add(new MapPoint(mapPt2.X - dx + dy, mapPt2.Y - dy - dx));
            return arrow;
        }

        private void AddVertex(MapPoint mapPoint)
        {
            if (_graphic == null)
            {
                // The first click creates two identical vertices. The second one is the tracking
                // point that MouseMove drags around.
                var pl = new Polyline { SpatialReference = mapPoint.SpatialReference };
                pl.Paths.Add(new PointCollection());
                pl.Paths[0].Add(mapPoint);
                // insert a second point that will be used to capture user input while the mouse is moving
                pl.Paths[0].Add(mapPoint);
                _graphic = new Graphic
                {
                    Symbol = Symbol,
                    Geometry = pl
                };
                _graphicsLayer.Graphics.Add(_graphic);
            }
            else
            {
                // replace active point with user selected point and insert a new point that will be used to track the mouse movement
                var lastPath = ((Polyline)_graphic.Geometry).Paths[0];
                lastPath[lastPath.Count - 1] = mapPoint;
                lastPath.Add(mapPoint);
            }
        }
    }
}
