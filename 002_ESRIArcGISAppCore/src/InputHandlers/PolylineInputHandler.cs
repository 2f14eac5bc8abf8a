using System;
using System.Windows.Input;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.AppCore.Mapping;

namespace ESRI.ArcGIS.AppCore.InputHandlers
{
    /// <summary>
    /// Mouse input handler that returns a polyline geometry represented by the user mouse clicks.
    /// </summary>
    internal class PolylineInputHandler : InputHandler
    {
        /// <summary>
        /// A delegate used to return the new polyline instance or null if the input handler was cancelled.
        /// </summary>
        private readonly Action<Polyline> _completeAction;

        /// <summary>
        /// The graphics used as feedback to the user between mouse interactions.
        /// </summary>
        protected GraphicsLayer _graphicsLayer;

        /// <summary>
        /// The current polyline geometry.
        /// </summary>
        protected Graphic _graphic;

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
        private bool _isCompleting;

        /// <summary>
        /// Initializes a new instance of the <see cref="PolylineInputHandler"/> class.
        /// </summary>
        /// <param name="completeAction">A delegate used when the polyline is complete or cancelled.</param>
        public PolylineInputHandler(Action<Polyline> completeAction)
        {
            _completeAction = completeAction;
            Symbol = new SimpleLineSymbol
                         {
                             Color = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue),
                             Width = 2
                         };
        }

        /// <summary>
        /// Called on every mouse move.
        /// </summary>
        /// <param name="mapPoint">The map point location where the mouse cursor is at after the movement.</param>
        protected virtual void OnMouseMove(MapPoint mapPoint)
        {
        }

        /// <summary>
        /// Called on when the input handler is attached to the map
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>
        /// Called after the input handler has been detached from the map
        /// </summary>
        protected virtual void OnDetached()
        {
        }

        /// <summary>
        /// This hook receives the raw polyline after the tracking vertex has been removed. It runs
        /// before simplification and before the spatial reference is reassigned.
        /// </summary>
        protected virtual void OnComplete(Polyline polyline)
        {
            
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
            mapScreen.Map.MouseMove += map_MouseMove;
            mapScreen.Map.MouseLeftButtonDown += map_MouseLeftButtonDown;
            mapScreen.Map.MouseLeftButtonUp += map_MouseLeftButtonUp;
            mapScreen.Map.KeyDown += map_KeyDown;

            _graphicsLayer = MappingUtils.CreateFeedbackLayer(mapScreen.Map);
            _spatialReference = mapScreen.Map.SpatialReference.Clone();

            OnAttached();
        }

        /// <summary>
        /// Removes the input handler from the parent <see cref="IMapScreen"/>.
        /// </summary>
        /// <param name="mapScreen">The mapScreen instance.</param>
        public override void Detach(IMapScreen mapScreen)
        {
            // Subclasses are notified while the handlers and the feedback layer are still
            // attached.
            OnDetached();

            mapScreen.Map.MouseMove -= map_MouseMove;
            mapScreen.Map.MouseLeftButtonDown -= map_MouseLeftButtonDown;
            mapScreen.Map.MouseLeftButtonUp -= map_MouseLeftButtonUp;
            mapScreen.Map.KeyDown -= map_KeyDown;

            mapScreen.Map.Layers.Remove(_graphicsLayer);
        }

        private void map_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape && !_isCompleting)
            {
                e.Handled = true;
                _graphicsLayer.Graphics.Remove(_graphic);
                // Null tells the caller that drawing was cancelled.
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
            // The comparison is exact screen coordinates, so a double-click that drifts by even
            // one pixel does not finish the line.
            if ((point == _click) && (_graphic != null))
            {
                // Setting this stops the following MouseUp from adding a vertex after the line has
                // been finished.
                _mouseMoved = true;
                e.Handled = true;
                var pathPoints = ((Polyline) _graphic.Geometry).Paths[0];
                // Drops the tracking vertex so the result only contains points the user clicked.
                pathPoints.RemoveAt(pathPoints.Count - 1);

                // This method returns before Simplify finishes, so _graphic remains non-null until
                // the asynchronous work completes.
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

            // Subclasses are notified of every move, even when no line is in progress.
            OnMouseMove(mapPoint);
        }

        private void map_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A press that has been followed by any mouse movement, such as a pan drag, does not
            // add a vertex.
            if (_mouseMoved) { return; }

            var mapView = sender as Map;
            var mapPoint = mapView.ScreenToMap(e.GetPosition(mapView));

            AddVertex(mapPoint);
        }

        private async void CompletePolyline()
        {
            // Only complete when a MouseDown event has created a partial polyline.
            Graphic graphic = _graphic;
            OnComplete((Polyline)graphic.Geometry);

            _graphicsLayer.Graphics.Remove(graphic);

            graphic.Geometry.SpatialReference = _spatialReference;
            // Cleared before the await, so a click during simplification starts a new line.
            _graphic = null;
            _isCompleting = true;
            var geometry = await Simplify(graphic);
            _isCompleting = false;

            _completeAction.Invoke((Polyline)geometry);
        }

        private void UpdateLastVertex(MapPoint mapPoint)
        {
            if (_graphic == null) { return; }

            var pl = _graphic.Geometry as Polyline;
            // Only the trailing tracking vertex is moved. Vertices the user has clicked are never
            // changed here.
            pl.Paths[0][pl.Paths[0].Count - 1] = mapPoint;
        }

        private void AddVertex(MapPoint mapPoint)
        {
            if (_graphic == null)
            {
                // The first click adds the point twice. The copy becomes the tracking vertex that
                // MouseMove updates.
                var pl = new Polyline {SpatialReference = mapPoint.SpatialReference};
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
                var lastPath = ((Polyline) _graphic.Geometry).Paths[0];
                // The clicked point fixes the tracking vertex in place, and a fresh tracking
                // vertex is appended after it.
                lastPath[lastPath.Count - 1] = mapPoint;
                lastPath.Add(mapPoint);
            }
        }
    }
}
