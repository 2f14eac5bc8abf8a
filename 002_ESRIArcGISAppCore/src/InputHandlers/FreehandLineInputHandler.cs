/*
 * Records a freehand polyline, drawn with the left button held or built from map gestures, and
 * hands the finished line to the completion callback. Attach subscribes to mouse, key and gesture
 * events, creates a feedback layer and copies the map's spatial reference. A press starts a
 * one-path line in _graphic, each move adds a vertex, and release completes it. Gesture value 3
 * starts or extends the line and value 7 completes it. Escape, or a shape too small on both axes,
 * reports null instead. _graphic is the state all the handlers share: null means no line is in
 * progress.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Mapping;
using Geometry = ESRI.ArcGIS.Client.Geometry.Geometry;
using PointCollection = ESRI.ArcGIS.Client.Geometry.PointCollection;

namespace ESRI.ArcGIS.AppCore.InputHandlers
{
    internal class FreehandLineInputHandler : InputHandler
    {
        /// <summary>
        /// Minimum size in pixels; CompleteLine multiplies it by the map resolution to get map
        /// units.
        /// </summary>
        private const int _minShapeSize = 3;
        private readonly Action<Polyline> _completeAction;
        private GraphicsLayer _graphicsLayer;
        private Graphic _graphic;
        private SpatialReference _spatialReference;
        /// <summary>
        /// True only while CompleteLine awaits Simplify; Escape is ignored meanwhile, so the
        /// pending result is not also reported as null.
        /// </summary>
        private bool _isCompleting;

        public FreehandLineInputHandler(Action<Polyline> completeAction)
        {
            _completeAction = completeAction;
            // Default feedback symbol, a blue line of width 2. Symbol is read when each line is
            // created, so replacing it later affects only new lines.
            Symbol = new SimpleLineSymbol {Color = new SolidColorBrush(Colors.Blue), Width = 2};
        }

        public Symbol Symbol { get; set; }

        public override void Attach(IMapScreen mapScreen)
        {
            mapScreen.Map.MouseMove += map_MouseMove;
            mapScreen.Map.MouseLeftButtonDown += map_MouseLeftButtonDown;
            mapScreen.Map.MouseLeftButtonUp += map_MouseLeftButtonUp;
            mapScreen.Map.KeyDown += map_KeyDown;
            mapScreen.Map.MapGesture += map_MapGesture;

            _graphicsLayer = mapScreen.Map.CreateFeedbackLayer();
            // Cloned at attach time and assigned to the finished geometry before it is simplified.
            _spatialReference = mapScreen.Map.SpatialReference.Clone();
        }

        public override void Detach(IMapScreen mapScreen)
        {
            mapScreen.Map.MouseMove -= map_MouseMove;
            mapScreen.Map.MouseLeftButtonDown -= map_MouseLeftButtonDown;
            mapScreen.Map.MouseLeftButtonUp -= map_MouseLeftButtonUp;
            mapScreen.Map.MapGesture -= map_MapGesture;
            mapScreen.Map.KeyDown -= map_KeyDown;
            // Removes the feedback layer, together with any unfinished line; no callback is made
            // here.
            mapScreen.Map.Layers.Remove(_graphicsLayer);
        }

        private void map_MapGesture(object sender, Map.MapGestureEventArgs e)
        {
            // Value 7 completes like a mouse release; value 3 starts a line or adds a vertex, like
            // a press or move.
            if (e.Gesture == (GestureType)7)
            {
                e.Handled = true;
                CompleteLine(sender as Map);
            }
            else if (e.Gesture == (GestureType)3)
            {
                e.Handled = true;
                if (_graphic == null)
                {
                    CreateLine(e.MapPoint);
                }
                else
                {
                    AddVertex(e.MapPoint);
                }
            }
        }

        private void map_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && !_isCompleting)
            {
                e.Handled = true;
                // Cancels: removes any line in progress and reports null to the caller.
                _graphicsLayer.Graphics.Remove(_graphic);
                _completeAction(null);
                _graphic = null;
            }
        }

        private void map_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            Map map = sender as Map;
            MapPoint mapPoint = map.ScreenToMap(e.GetPosition(map));
            // Each press starts a new line; moves add vertices only once _graphic exists.
            CreateLine(mapPoint);
        }

        private void map_MouseMove(object sender, MouseEventArgs e)
        {
            if (_graphic == null)
            {
                return;
            }

            Map map = sender as Map;
            MapPoint mapPoint = map.ScreenToMap(e.GetPosition(map));
            // Every move event adds a vertex, so vertex density follows the rate of mouse events,
            // not the distance moved.
            AddVertex(mapPoint);
        }

        private void map_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CompleteLine(sender as Map);
        }

        private void CreateLine(MapPoint mapPoint)
        {
            var line = new Polyline {SpatialReference = mapPoint.SpatialReference};
            line.Paths.Add(new PointCollection());
            line.Paths[0].Add(mapPoint);

            _graphic = new Graphic
            {
                Symbol = Symbol,
                Geometry = line
            };
            _graphicsLayer.Graphics.Add(_graphic);
        }

        private void AddVertex(MapPoint mapPoint)
        {
            Polyline line = _graphic.Geometry as Polyline;
            line.Paths[0].Add(mapPoint);
        }

        /// <summary>
        /// async void: callers do not wait, and the callback runs only after Simplify completes.
        /// </summary>
        private async void CompleteLine(Map map)
        {
            if (_graphic != null)
            {
                Geometry geometry = _graphic.Geometry;
                Envelope extent = geometry.Extent;
                // Example: at a resolution of 2 map units per pixel, minSize is 6. An extent 4
                // wide and 5 high is discarded with a null result, while 4 by 7 is kept, because
                // only one dimension must reach the minimum.
                double minSize = _minShapeSize*map.Resolution;
                if (extent.Width < minSize && extent.Height < minSize)
                {
                    _graphicsLayer.Graphics.Remove(_graphic);
                    _completeAction(null);
                    _graphic = null;
                    return;
                }
                Graphic graphic = _graphic;
                // Cleared before the awaited simplify; a press or release during the await works on
                // a new line and does not see this one.
                _graphic = null;
                _graphicsLayer.Graphics.Remove(graphic);
                graphic.Geometry.SpatialReference = _spatialReference;
                _isCompleting = true;
                Geometry simplified = await Simplify(graphic);
                _isCompleting = false;
                // The as cast yields null if Simplify returns something other than a Polyline.
                _completeAction(simplified as Polyline);
            }
        }
    }
}
