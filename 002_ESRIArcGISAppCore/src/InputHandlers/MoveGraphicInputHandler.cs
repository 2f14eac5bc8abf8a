/*
 * Lets the user drag an existing Graphic across the map and put it back with Escape. Graphic must
 * be set before Attach, which subscribes to the graphic's press event and to the map's move,
 * release and key events. A press on the graphic clones its geometry and starts tracking. Each
 * move shifts the geometry by the delta from the previous map point, and release stops tracking.
 * The completion callback runs only when the handler is detached, not after each drag.
 */
using System;
using System.Windows.Input;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.InputHandlers
{
    internal class MoveGraphicInputHandler : InputHandler
    {
        private readonly Action _completeAction;
        /// <summary>
        /// True from a press on the graphic until release or Escape; moves are ignored otherwise.
        /// </summary>
        private bool _tracking;
        /// <summary>
        /// Null until the first move of a drag, which sets it as the baseline.
        /// </summary>
        private MapPoint _lastPoint;
        private Geometry _initialGeometry;

        public MoveGraphicInputHandler(Action completeAction)
        {
            _completeAction = completeAction;
        }

        public Graphic Graphic { get; set; }

        public override void Attach(IMapScreen mapScreen)
        {
            mapScreen.Map.KeyDown += map_KeyDown;
            mapScreen.Map.MouseMove += map_MouseMove;
            Graphic.MouseLeftButtonDown += Graphic_MouseLeftButtonDown;
            mapScreen.Map.MouseLeftButtonUp += map_MouseLeftButtonUp;
        }

        private void map_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_tracking)
            {
                return;
            }
            _tracking = false;
            _lastPoint = null;
            e.Handled = true;
        }

        public override void Detach(IMapScreen mapScreen)
        {
            mapScreen.Map.KeyDown -= map_KeyDown;
            mapScreen.Map.MouseMove -= map_MouseMove;
            Graphic.MouseLeftButtonDown -= Graphic_MouseLeftButtonDown;
            mapScreen.Map.MouseLeftButtonUp -= map_MouseLeftButtonUp;
            _completeAction();
        }

        private void Graphic_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A drag is already under way, so a repeated press does not capture the geometry
            // again.
            if (_lastPoint != null)
            {
                return;
            }
            // Snapshot taken before any movement, so Escape can return the graphic to where this
            // drag began.
            _initialGeometry = Geometry.Clone(Graphic.Geometry);
            _tracking = true;
            _lastPoint = null;
            e.Handled = true;
        }

        private void map_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Before any press there is no captured geometry, so the current one is kept.
                if (_initialGeometry != null)
                {
                    Graphic.Geometry = _initialGeometry;
                }
                _tracking = false;
                _lastPoint = null;
                e.Handled = true;
            }
        }

        private void map_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_tracking)
            {
                return;
            }

            Map map = sender as Map;
            MapPoint mapPoint = map.ScreenToMap(e.GetPosition(map));

            if (_lastPoint == null)
            {
                // The first move of a drag only sets the baseline and moves by zero. Example: from
                // (100, 50) to (103, 48), the geometry moves by (3, -2).
                _lastPoint = mapPoint;
            }
            Graphic.Geometry.Move(mapPoint.X - _lastPoint.X, mapPoint.Y - _lastPoint.Y);
            _lastPoint = mapPoint;
            e.Handled = true;
        }
    }
}
