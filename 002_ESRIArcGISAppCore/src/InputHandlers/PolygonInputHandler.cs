/*
 * Collects a polygon from clicks. Each click with no movement between press and release adds a
 * vertex, a rubber-band vertex follows the mouse, and a double click finishes. The single ring is
 * kept as [first, ..., rubber-band, first], so inserts go before the last two entries and moves
 * overwrite the second-to-last. On completion the polygon takes the spatial reference captured at
 * Attach, is simplified and is passed to the callback; Escape reports null. Virtual hooks let
 * subclasses react at attach, detach, each move and completion, and the protected fields expose
 * the feedback layer and the graphic.
 */
using System;
using System.Windows;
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
    internal class PolygonInputHandler : InputHandler
    {
        private readonly Action<Polygon> _completeAction;
        protected GraphicsLayer _graphicsLayer;
        protected Graphic _graphic;
        /// <summary>
        /// Screen position of the previous press; a press at exactly the same pixel while a polygon
        /// exists is treated as a double click.
        /// </summary>
        private Point _click;
        /// <summary>
        /// Reset on each press and set by any move, so release adds a vertex only for a click that
        /// did not move.
        /// </summary>
        private bool _mouseMoved;
        private SpatialReference _spatialReference;
        /// <summary>
        /// True while CompletePolygon awaits Simplify; Escape is ignored then.
        /// </summary>
        private bool _isCompleting;

        public PolygonInputHandler(Action<Polygon> completeAction)
        {
            _completeAction = completeAction;
            Symbol = new SimpleFillSymbol
            {
                Fill = new SolidColorBrush(Color.FromArgb(25, 0, 0, 255)),
                BorderBrush = new SolidColorBrush(Color.FromArgb(200, 0, 0, 128)),
                BorderThickness = 2
            };
        }

        /// <summary>
        /// Called after the rubber-band update on every move, even when no polygon is in progress.
        /// </summary>
        protected virtual void OnMouseMove(MapPoint mapPoint)
        {
        }

        /// <summary>
        /// Runs after the events are wired and the feedback layer exists.
        /// </summary>
        protected virtual void OnAttached() {}

        /// <summary>
        /// Runs before the events are unhooked and the layer is removed, so subclasses still see
        /// _graphicsLayer.
        /// </summary>
        protected virtual void OnDetached() {}

        /// <summary>
        /// Receives the polygon before it leaves the layer, takes the captured spatial reference
        /// and is simplified.
        /// </summary>
        protected virtual void OnComplete(Polygon polygon) { }

        public Symbol Symbol { get; set; }

        public override void Attach(IMapScreen mapScreen)
        {
            mapScreen.Map.MouseMove += map_MouseMove;
            mapScreen.Map.MouseLeftButtonDown += map_MouseLeftButtonDown;
            mapScreen.Map.MouseLeftButtonUp += map_MouseLeftButtonUp;
            mapScreen.Map.KeyDown += map_KeyDown;
            _graphicsLayer = mapScreen.Map.CreateFeedbackLayer();
            _spatialReference = mapScreen.Map.SpatialReference.Clone();
            OnAttached();
        }

        public override void Detach(IMapScreen mapScreen)
        {
            OnDetached();
            mapScreen.Map.MouseMove -= map_MouseMove;
            mapScreen.Map.MouseLeftButtonDown -= map_MouseLeftButtonDown;
            mapScreen.Map.MouseLeftButtonUp -= map_MouseLeftButtonUp;
            mapScreen.Map.KeyDown -= map_KeyDown;
            mapScreen.Map.Layers.Remove(_graphicsLayer);
        }

        private void map_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && !_isCompleting)
            {
                e.Handled = true;
                _graphicsLayer.Graphics.Remove(_graphic);
                _completeAction(null);
                _graphic = null;
            }
        }

        private void map_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _mouseMoved = false;
            Map map = sender as Map;
            Point point = e.GetPosition(map);
            // Compared in screen coordinates, so any pixel of movement between the two presses
            // breaks the double click.
            if (point == _click && _graphic != null)
            {
                // Double click
                _mouseMoved = true;
                // Setting _mouseMoved above stops the release of this second press from adding a
                // vertex.
                e.Handled = true;

                // The double-click will add an extra point on the double click. Remove it.
                PointCollection inner = (_graphic.Geometry as Polygon).Rings[0];
                // Example: after clicks at A and B and a double click at D, the ring is [A, B, D,
                // M, A], with M the rubber-band point; removing index Count-2 drops M and leaves
                // [A, B, D, A].
                inner.RemoveAt(inner.Count - 2);

                CompletePolygon();
            }
            // Stored after the check, so the next press is compared against this one.
            _click = point;
        }

        private void map_MouseMove(object sender, MouseEventArgs e)
        {
            _mouseMoved = true;
            Map map = sender as Map;
            MapPoint mapPoint = map.ScreenToMap(e.GetPosition(map));
            UpdateLastVertex(mapPoint);
            OnMouseMove(mapPoint);
        }

        private void map_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_mouseMoved)
            {
                return;
            }
            Map map = sender as Map;
            MapPoint mapPoint = map.ScreenToMap(e.GetPosition(map));
            // AddVertex starts a new polygon if none is in progress.
            AddVertex(mapPoint);
        }

        private async void CompletePolygon()
        {
            // Called before the graphic leaves the layer and before its spatial reference changes.
            OnComplete(_graphic.Geometry as Polygon);
            _graphicsLayer.Graphics.Remove(_graphic);
            _graphic.Geometry.SpatialReference = _spatialReference;
            Graphic graphic = _graphic;
            // Cleared before the awaited simplify, so events during the await no longer see the
            // old graphic.
            _graphic = null;
            _isCompleting = true;
            Geometry simplified = await Simplify(graphic);
            _isCompleting = false;
            // The as cast yields null if Simplify returns something other than a Polygon.
            _completeAction(simplified as Polygon);
        }

        private void UpdateLastVertex(MapPoint mapPoint)
        {
            if (_graphic == null)
            {
                return;
            }
            Polygon polygon = _graphic.Geometry as Polygon;
            // Overwrites the rubber-band vertex; the last entry stays equal to the first and
            // closes the ring.
            polygon.Rings[0][polygon.Rings[0].Count - 2] = mapPoint;
        }

        private void AddVertex(MapPoint mapPoint)
        {
            // Note: the polygon geometry must have three vertexes at all times
            // the second to last vertex follows with the mouse
            if (_graphic == null)
            {
                // First click: the ring gets the point three times, [A, A, A], so Count-2 indexing
                // works from the start.
                var polygon = new Polygon {SpatialReference = mapPoint.SpatialReference};
                polygon.Rings.Add(new PointCollection());
                _graphic = new Graphic
                {
                    Symbol = Symbol,
                    Geometry = polygon
                };
                _graphicsLayer.Graphics.Add(_graphic);
                (_graphic.Geometry as Polygon).Rings[0].Add(mapPoint);
                (_graphic.Geometry as Polygon).Rings[0].Add(mapPoint);
                (_graphic.Geometry as Polygon).Rings[0].Add(mapPoint);
            }
            else
            {
                PointCollection ring = (_graphic.Geometry as Polygon).Rings[0];
                // Example: [A, M, A] with a click at B becomes [A, B, M, A]; the rubber-band
                // vertex stays second to last.
                ring.Insert(ring.Count - 2, mapPoint);
            }
        }
    }
}
