/*
 * Lets the user draw a polyline on the map with mouse clicks or touch taps, shows its running
 * length in a label at the cursor, and passes the finished line to a callback. Attach subscribes
 * to the map's input events, creates a feedback layer and copies the map's spatial reference.
 * Detach removes those subscriptions, the layer and the label. The path's last point follows the
 * cursor while earlier points stay fixed. Each mouse move recomputes the length and writes it to
 * the shared MeasureViewModel, whose value and unit fill the label text. A repeated click at the
 * same screen position finishes the line, and Escape cancels it with a null callback.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ESRI.ArcGIS.AppCore.InputHandlers;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Resources;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Projection;
using ESRI.ArcGIS.Client.Symbols;
using System.Windows.Media;
using Geometry = ESRI.ArcGIS.Client.Geometry.Geometry;
using PointCollection = ESRI.ArcGIS.Client.Geometry.PointCollection;

namespace ESRI.ArcGIS.AppCore.Mapping.MapTools.Measure
{
    class MeasureDistanceInputHandler : InputHandler
    {
        public Symbol Symbol { get; set; }
        /// <summary>
        /// Receives the finished polyline, or null when Escape cancels; taps never call it.
        /// </summary>
        private Action<Polyline> _completeAction;
        private GraphicsLayer _graphicsLayer;
        private Graphic _graphic;
        private Polyline _polyline;
        private WebMercator _webMercator = new WebMercator();
        private Point _click;
        private bool _mouseMoved;
        private SpatialReference _spatialReference;
        private readonly MeasureViewModel _measureVM;
        /// <summary>
        /// A single label graphic reused for every line. It is added to the feedback layer on the
        /// first mouse move of a drawing and removed on completion, on cancel and in Detach.
        /// </summary>
        private Graphic _textGraphic;

        public MeasureDistanceInputHandler(MeasureViewModel measureVM, Action<Polyline> completeAction)
        {
            _measureVM = measureVM;
            _completeAction = completeAction;
            Symbol = new SimpleLineSymbol
            {
                Color = new SolidColorBrush(Colors.Blue),
                Width = 2
            };

            _textGraphic = new Graphic
            {
                Symbol = ResourceData.Dictionary["MeasureTextSymbol"] as Symbol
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
            // The label graphic lives as long as the handler, so it is also taken out of the
            // removed layer.
            if(_graphicsLayer.Graphics.Contains(_textGraphic))
            {
                _graphicsLayer.Graphics.Remove(_textGraphic);
            }
        }

        void map_MapGesture(object sender, Map.MapGestureEventArgs e)
        {
            if(e.Gesture != GestureType.Tap)
            {
                return;
            }

            e.Handled = true;
            // A one-point path draws nothing, so a red marker shows where the first tap landed; it
            // stays until Detach removes the layer.
            if(_graphic == null)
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

            // No tap ends the line, so the callback is reached only through CompletePolyline or
            // Escape.
            AddVertex(e.MapPoint);
        }

        void map_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
            {
                e.Handled = true;
                // This runs even when nothing is being drawn, so the callback also receives null
                // in that case.
                _graphicsLayer.Graphics.Remove(_graphic);
                if (_graphicsLayer.Graphics.Contains(_textGraphic))
                {
                    _graphicsLayer.Graphics.Remove(_textGraphic);
                }
                _completeAction(null);
                _graphic = null;
                _polyline = null;
            }
        }

        void map_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _mouseMoved = false;
            var map = sender as Map;
            var click = e.GetPosition(map);

            // Two button downs on the exact same pixel count as a double-click; setting
            // _mouseMoved stops the following button up from adding a vertex.
            if(click == _click && _graphic != null) // Possible double-click
            {
                _mouseMoved = true;
                e.Handled = true;
                CompletePolyline();
            }
            _click = click;
        }

        void map_MouseMove(object sender, MouseEventArgs e)
        {
            _mouseMoved = true;
            var map = sender as Map;
            var mapPoint = map.ScreenToMap(e.GetPosition(map));
            // UpdateLastVertex returns early when nothing is being drawn, and the rest of this
            // handler does the same.
            UpdateLastVertex(mapPoint);

            if(_graphic == null)
            {
                return;
            }

            // The label is added on the first move of each drawing, and that is also when the view
            // model's previous measure graphic is cleared.
            if(!_graphicsLayer.Graphics.Contains(_textGraphic))
            {
                _measureVM.MeasureGraphic = null;
                _graphicsLayer.Graphics.Add(_textGraphic);
            }

            // Length is measured on the displayed geometry, which may be the densified copy. The
            // base-unit value is written before MeasureValue is read for the label.
            var length = Util.CalculateLengthMeters(_graphic.Geometry as Polyline,_measureVM.MapUnits);
            _measureVM.MeasureValueInBaseUnit = length;

            // The label sits at the cursor, next to the moving endpoint.
            _textGraphic.Geometry = mapPoint;
            ((TextSymbol)_textGraphic.Symbol).Text = _measureVM.MeasureValue + " " + _measureVM.SelectedUnit;
        }

        void map_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if(_mouseMoved)
            {
                return;
            }

            var map = sender as Map;
            var mapPoint = map.ScreenToMap(e.GetPosition(map));
            AddVertex(mapPoint);
        }

        private void CompletePolyline()
        {
            // The geometry is read from _graphic before the field is cleared; clearing _polyline
            // makes the next AddVertex start a new line.
            _graphicsLayer.Graphics.Remove(_graphic);
            _graphic.Geometry.SpatialReference = _spatialReference;
            _completeAction((Polyline)_graphic.Geometry);
            _graphic = null;
            if (_graphicsLayer.Graphics.Contains(_textGraphic))
            {
                _graphicsLayer.Graphics.Remove(_textGraphic);
            }
            _polyline = null;
        }

        private void UpdateLastVertex(MapPoint mapPoint)
        {
            if (_graphic == null)
            {
                return;
            }

            // The last point is the moving endpoint: for [A, B, M] the cursor replaces M while A
            // and B stay fixed.
            _polyline.Paths[0][_polyline.Paths[0].Count - 1] = mapPoint;

            // Web Mercator lines are taken to geographic coordinates, densified with
            // Geodesic.Densify at 10000 and brought back, and geographic lines are densified
            // directly; lines in any other reference are shown unchanged. _polyline keeps the raw
            // vertices.
            var geometry = (Geometry)_polyline;
            if (_spatialReference.WKID == WKIDs.WebMercatorAuxiliarySphere)
            {
                geometry = _webMercator.ToGeographic(_polyline);
                geometry = Geodesic.Densify(geometry as Polyline, 10000);
                geometry = _webMercator.FromGeographic(geometry);
            }
            else if (_spatialReference.WKID == WKIDs.Geographic)
            {
                geometry = Geodesic.Densify(geometry as Polyline, 10000);
            }
            _graphic.Geometry = geometry;
        }

        private void AddVertex(MapPoint mapPoint)
        {
            if (_polyline == null)
            {
                // The first click creates a two-point path on the same spot, so a mouse move has
                // an endpoint to replace.
                _polyline = new Polyline { SpatialReference = mapPoint.SpatialReference };
                _polyline.Paths.Add(new PointCollection());
                _polyline.Paths[0].Add(mapPoint); // Initial point always stays the same
                _polyline.Paths[0].Add(mapPoint); // Moving endpoint
                _graphic = new Graphic { Symbol = Symbol, Geometry = _polyline };
                _graphicsLayer.Graphics.Add(_graphic);
            }
            else
            {
                var path = _polyline.Paths[0];
                // The appended point becomes the new moving endpoint, and the old endpoint, last
                // placed at the cursor, stays fixed: after a click at B, [A, M] becomes [A, M, B],
                // and the next move replaces B.
                path.Add(mapPoint);
            }
        }
    }
}
