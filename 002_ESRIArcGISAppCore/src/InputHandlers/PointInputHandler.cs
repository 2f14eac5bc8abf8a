/*
 * Picks a single map point. While the mouse moves, a preview graphic follows it on a feedback
 * layer. A left press or a tap gesture reports the point to the completion callback and removes
 * the preview. Escape removes the preview and reports null. The handler stays attached after
 * either outcome, so a later move creates a new preview and a later press reports another point.
 */
using System;
using System.Windows.Input;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Mapping;

namespace ESRI.ArcGIS.AppCore.InputHandlers
{
    internal class PointInputHandler : InputHandler
    {
        private readonly Action<MapPoint> _completeAction;
        private GraphicsLayer _graphicsLayer;
        private Graphic _graphic;
        
        public PointInputHandler(Action<MapPoint> completeAction)
        {
            _completeAction = completeAction;
        }

        /// <summary>
        /// The constructor sets no default. The value is read only when a preview graphic is
        /// created, so changing it does not restyle a preview that already exists.
        /// </summary>
        public Symbol Symbol { get; set; }

        public override void Attach(IMapScreen mapScreen)
        {
            mapScreen.Map.MouseMove += map_MouseMove;
            mapScreen.Map.MouseLeftButtonDown += map_MouseLeftButtonDown;
            mapScreen.Map.MapGesture += map_MapGesture;
            mapScreen.Map.KeyDown += map_KeyDown;
            // Feedback layer that holds the preview; Detach removes it again.
            _graphicsLayer = mapScreen.Map.CreateFeedbackLayer();
        }

        public override void Detach(IMapScreen mapScreen)
        {
            mapScreen.Map.MouseMove -= map_MouseMove;
            mapScreen.Map.MouseLeftButtonDown -= map_MouseLeftButtonDown;
            mapScreen.Map.MapGesture -= map_MapGesture;
            mapScreen.Map.KeyDown -= map_KeyDown;
            mapScreen.Map.Layers.Remove(_graphicsLayer);
        }

        private void map_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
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
            Complete(mapPoint);
        }

        private void map_MapGesture(object sender, Map.MapGestureEventArgs e)
        {
            // Only taps count; other gestures are left unhandled.
            if (e.Gesture != GestureType.Tap)
            {
                return;
            }
            e.Handled = true;
            Complete(e.MapPoint);
        }

        private void map_MouseMove(object sender, MouseEventArgs e)
        {
            Map map = sender as Map;
            MapPoint mapPoint = map.ScreenToMap(e.GetPosition(map));
            UpdatePoint(mapPoint);
        }

        private void Complete(MapPoint mapPoint)
        {
            // Null when no move has occurred since the last completion or cancel.
            if (_graphic != null)
            {
                _graphicsLayer.Graphics.Remove(_graphic);
                _graphic = null;
            }
            _completeAction(mapPoint);
        }

        private void UpdatePoint(MapPoint mapPoint)
        {
            if (_graphic == null)
            {
                _graphic = new Graphic
                {
                    Symbol = Symbol,
                    Geometry = mapPoint
                };
                _graphicsLayer.Graphics.Add(_graphic);
                return;
            }
            // Later moves replace the geometry with the new point instead of creating another
            // graphic.
            _graphic.Geometry = mapPoint;
        }
    }
}
