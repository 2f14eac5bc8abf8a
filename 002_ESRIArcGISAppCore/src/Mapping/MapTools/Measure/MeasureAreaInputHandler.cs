/*
 * Lets the user draw a polygon on the map with mouse clicks or touch taps, and passes the shape to
 * a callback for area measurement. Attach subscribes to the map's input events, creates a feedback
 * layer and copies the map's spatial reference. Detach removes those subscriptions and the layer.
 * Each click or tap adds a vertex to a single ring. The ring's next-to-last point follows the
 * cursor and its last point repeats the first, so the shape stays closed while it is drawn. A
 * repeated click at the same screen position ends the polygon, Escape cancels it with a null
 * callback, and each tap from the second on reports the current polygon.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ESRI.ArcGIS.AppCore.InputHandlers;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Projection;
using ESRI.ArcGIS.Client.Symbols;
using System.Windows.Media;
using Geometry = ESRI.ArcGIS.Client.Geometry.Geometry;
using PointCollection = ESRI.ArcGIS.Client.Geometry.PointCollection;

namespace ESRI.ArcGIS.AppCore.Mapping.MapTools.Measure
{
    internal class MeasureAreaInputHandler : InputHandler
    {
        private readonly MeasureViewModel _measureVM;
        /// <summary>
        /// Receives the drawn polygon when it is completed or on each qualifying tap, or null when
        /// Escape cancels.
        /// </summary>
        private Action<Polygon> _completeAction;
        protected GraphicsLayer _graphicsLayer;
        protected Graphic _graphic;
        /// <summary>
        /// Copy of the map's spatial reference, taken in Attach. It selects the densify path in
        /// UpdateLastVertex and is set on the geometry handed to the callback.
        /// </summary>
        private SpatialReference _spatialReference;
        private WebMercator _webMercator = new WebMercator();
        /// <summary>
        /// Set by any mouse move and cleared on button down, so a button up adds a vertex only when
        /// the pointer did not move in between.
        /// </summary>
        private bool _mouseMoved;
        /// <summary>
        /// Screen position of the previous button down, compared with the next one to detect a
        /// double-click.
        /// </summary>
        private Point _click;
        /// <summary>
        /// Raw vertex ring; _graphic may show a densified copy of it instead.
        /// </summary>
        private Polygon _polygon;
        public Symbol Symbol { get; set; }

        public MeasureAreaInputHandler(MeasureViewModel measureVM, Action<Polygon> completeAction)
        {
            _measureVM = measureVM;
            _completeAction = completeAction;
            // Semi-transparent blue fill with a darker border; AddVertex reads Symbol when a new
            // shape starts, so a replacement must be set before the first vertex.
            Symbol = new SimpleFillSymbol
            {
                Fill = new SolidColorBrush(Color.FromArgb(25, 0, 0, 255)),
                BorderBrush = new SolidColorBrush(Color.FromArgb(200, 0, 0, 128)),
                BorderThickness = 2
            };
        }

        public override void Attach(IMapScreen mapScreen)
        {
            mapScreen.Map.MouseMove += map_MouseMove;
            mapScreen.Map.MouseLeftButtonDown += map_MouseLeftButtonDown;
            mapScreen.Map.MouseLeftButtonUp += map_MouseLeftButtonUp;
            mapScreen.Map.MapGesture += map_MapGesture;
            mapScreen.Map.KeyDown += map_KeyDown;
            _graphicsLayer = MappingUtils.CreateFeedbackLayer(mapScreen.Map, null);
            _spatialReference = mapScreen.Map.SpatialReference.Clone();
        }

        public override void Detach(IMapScreen mapScreen)
        {
            mapScreen.Map.MouseMove -= map_MouseMove;
            mapScreen.Map.MouseLeftButtonDown -= map_MouseLeftButtonDown;
            mapScreen.Map.MouseLeftButtonUp -= map_MouseLeftButtonUp;
            mapScreen.Map.MapGesture -= map_MapGesture;
            mapScreen.Map.KeyDown -= map_KeyDown;
            mapScreen.Map.Layers.Remove(_graphicsLayer);
        }

        void map_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                // This runs even when nothing is being drawn, so the callback also receives null
                // in that case.
                _graphicsLayer.Graphics.Remove(_graphic);
                _completeAction(null);
                _graphic = null;
                _polygon = null;
            }
        }

        void map_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _mouseMoved = false;
            var map = sender as Map;
            var click = e.GetPosition(map);

            // Two button downs on the exact same pixel count as a double-click; setting
            // _mouseMoved stops the following button up from adding that point as a vertex.
            if (click == _click && _graphic != null) // Possible double-click
            {
                _mouseMoved = true;
                e.Handled = true;
                CompletePolygon();
            }
            _click = click;
        }

        void map_MouseMove(object sender, MouseEventArgs e)
        {
            _mouseMoved = true;
            var map = sender as Map;
            var mapPoint = map.ScreenToMap(e.GetPosition(map));
            UpdateLastVertex(mapPoint);
        }

        void map_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_mouseMoved)
            {
                return;
            }

            var map = sender as Map;
            var mapPoint = map.ScreenToMap(e.GetPosition(map));
            AddVertex(mapPoint);
        }

        void map_MapGesture(object sender, Map.MapGestureEventArgs e)
        {
            if (e.Gesture != GestureType.Tap)
            {
                return;
            }

            // A one-point ring draws nothing, so a red marker shows where the first tap landed; it
            // stays in the feedback layer until Detach removes the layer.
            e.Handled = true;
            if (_graphic == null)
            {
                _graphicsLayer.Graphics.Add(new Graphic
                {
                    Geometry = e.MapPoint,
                    Symbol = new SimpleMarkerSymbol
                    {
                        Color = Brushes.Red,
                        Style = SimpleMarkerSymbol.SimpleMarkerStyle.Circle
                    }
                });
            }

            AddVertex(e.MapPoint);
            // After the first tap the ring is [A, A, A] (count 3); the second tap inserts B to
            // give [A, B, A, A] (count 4), so from then on every tap reports the polygon while
            // drawing continues.
            if (((Polygon)_graphic.Geometry).Rings[0].Count > 3) // +1 for repeated first point
            {
                _graphic.Geometry.SpatialReference = _spatialReference;
                _completeAction((Polygon)_graphic.Geometry);
            }
        }

        private void CompletePolygon()
        {
            // The geometry is read from _graphic before the field is cleared; clearing _polygon
            // makes the next AddVertex start a new shape.
            _graphicsLayer.Graphics.Remove(_graphic);
            _graphic.Geometry.SpatialReference = _spatialReference;
            _completeAction((Polygon)_graphic.Geometry);
            _graphic = null;
            _polygon = null;
        }

        private void UpdateLastVertex(MapPoint mapPoint)
        {
            if (_graphic == null)
            {
                return;
            }

            // Index Count-2 is the moving vertex and the last index holds the repeated first point
            // that closes the ring: for [A, B, M, A] the cursor replaces M.
            _polygon.Rings[0][_polygon.Rings[0].Count - 2] = mapPoint;

            // Web Mercator rings are taken to geographic coordinates, densified with
            // Geodesic.Densify at 10000 and brought back, and geographic rings are densified
            // directly, so edges follow geodesic lines; rings in any other reference are shown
            // unchanged. Only the displayed geometry is replaced, while _polygon keeps the raw
            // vertices.
            var geometry = (Geometry)_polygon;
            if (_spatialReference.WKID == WKIDs.WebMercatorAuxiliarySphere)
            {
                geometry = _webMercator.ToGeographic(_polygon);
                geometry = Geodesic.Densify(geometry as Polygon, 10000);
                geometry = _webMercator.FromGeographic(geometry);
            }
            else if (_spatialReference.WKID == WKIDs.Geographic)
            {
                geometry = Geodesic.Densify(geometry as Polygon, 10000);
            }
            _graphic.Geometry = geometry;
        }

        private void AddVertex(MapPoint mapPoint)
        {
            if (_polygon == null)
            {
                // Starting a new shape clears the view model's previous measure graphic.
                _measureVM.MeasureGraphic = null;
                _polygon = new Polygon {SpatialReference = mapPoint.SpatialReference};
                _polygon.Rings.Add(new PointCollection());
                _graphic = new Graphic {Symbol = Symbol, Geometry = _polygon};
                _graphicsLayer.Graphics.Add(_graphic);
                _polygon.Rings[0].Add(mapPoint); // 1st point
                _polygon.Rings[0].Add(mapPoint); // 2nd point
                _polygon.Rings[0].Add(mapPoint); // 3rd point (not actually displayed)
            }
            else
            {
                var path = _polygon.Rings[0];
                // Inserting at Count-2 places the click before the moving vertex and the closing
                // point: [A, M, A] becomes [A, B, M, A].
                path.Insert(path.Count - 2, mapPoint);
            }
        }
    }
}
