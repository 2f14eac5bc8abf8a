/*
 * Exposes a map widget view model to add-ins as a data-contract object named "mapWidget", whose
 * id, name and spatial reference are read from the view model each time they are accessed. Add-ins
 * create graphics layers through it, and each new layer is tracked in a dictionary so later calls
 * can find it by id. Activate subscribes to the map's ExtentChanged and re-raises it as
 * MapExtentChanged. Deactivate unsubscribes, clears the toolbar and removes every tracked layer
 * from the map, so the two calls are meant to be paired. The drawing-toolbar and input-handler
 * methods route sketched geometry back to add-in callbacks.
 */
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Addin;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.Addins
{
    using Query = ESRI.ArcGIS.Client.Tasks.Query;

    /// <summary>
    /// Only members marked DataMember are serialized, so the contract carries just id, name and
    /// spatialReference under those lower-case names.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Name = "mapWidget")]
    internal class MapWidgetProxy : IScreen
    {
        internal MapWidgetProxy(MapWidgetViewModel mapWidget)
        {
            MapWidgetViewModel = mapWidget;
        }

        internal MapWidgetViewModel MapWidgetViewModel { get; private set; }

        /// <summary>
        /// These getters read through to the view model on each access, so a serialized proxy shows
        /// the widget's current values, not values captured at construction.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "id")]
        public string Id
        {
            get { return MapWidgetViewModel.Id; }
        }

        [System.Runtime.Serialization.DataMember(Name = "name")]
        public string Name
        {
            get { return MapWidgetViewModel.Caption; }
        }

        [System.Runtime.Serialization.DataMember(Name = "spatialReference")]
        public SpatialReference SpatialReference
        {
            get { return MapWidgetViewModel.Map.SpatialReference; }
        }

        /// <summary>
        /// Raised only while subscribed, which is between Activate and the next Deactivate.
        /// </summary>
        public event System.EventHandler<ESRI.ArcGIS.Client.ExtentEventArgs> MapExtentChanged;

        /// <summary>
        /// Holds only layers created by AddGraphicsLayer, so every graphics call below can reach
        /// only those layers and never other map layers.
        /// </summary>
        private Dictionary<string, GraphicsLayerProxy> _graphicsLayers = new Dictionary<string, GraphicsLayerProxy>();

        /// <summary>
        /// Gets the current extent of the map.
        /// </summary>
        public Dictionary<string, object> GetExtent()
        {
            // The extent goes out as a JSON string under the single key "extent", and the
            // ignore-case comparer lets callers look it up as "Extent" or "EXTENT" too.
            return new Dictionary<string, object>(System.StringComparer.InvariantCultureIgnoreCase) { {"extent", MapWidgetViewModel.Map.Extent.ToJson() } };
        }

        /// <summary>
        /// Sets the extent of the map.
        /// </summary>
        public void SetExtent(Envelope extent)
        {
            // Goes through the view model's ZoomTo rather than setting the map extent directly.
            MapWidgetViewModel.ZoomTo(extent);
        }

        /// <summary>
        /// Pans the map to the specified mappoint
        /// </summary>
        public void PanTo(MapPoint mapPoint)
        {
            MapWidgetViewModel.Map.PanTo(mapPoint);
        }

        public Dictionary<string, object> AddGraphicsLayer(string name, bool visible, double opacity)
        {
            var result = new Dictionary<string, object>();
            // A fresh GUID string becomes the layer id returned to the caller; since it is the
            // only entry, FirstOrDefault on Values reads this same id back on the next line.
            result.Add("graphicsLayerId", System.Guid.NewGuid().ToString());

            var layer = ESRI.ArcGIS.AppCore.Mapping.MappingUtils.CreateFeedbackLayer(MapWidgetViewModel.Map, result.Values.FirstOrDefault().ToString());
            layer.DisplayName = name;
            layer.Visible = visible;
            layer.Opacity = opacity;

            // The proxy is keyed by layer.ID while callers keep the returned GUID, so later
            // lookups rely on the created layer carrying that id. Dictionary.Add throws on a
            // duplicate key.
            _graphicsLayers.Add(layer.ID, new GraphicsLayerProxy(layer));

            return result;
        }

        public void RemoveGraphicsLayer(string graphicsLayerId)
        {
            // This uses the indexer directly, so an unknown id throws KeyNotFoundException rather
            // than the InvalidOperationException raised by GetGraphicsLayerProxy. The layer
            // reference is read before its entry is removed, then taken off the map.
            var layer = _graphicsLayers[graphicsLayerId].Layer;
            _graphicsLayers.Remove(graphicsLayerId);
            MapWidgetViewModel.Map.Layers.Remove(layer);
        }

        public void SetGraphicsLayerRenderer(string graphicsLayerId, ESRI.ArcGIS.Client.IRenderer renderer)
        {
            // Same direct indexer lookup: an unknown id throws KeyNotFoundException.
            _graphicsLayers[graphicsLayerId].Layer.Renderer = renderer;
        }

        public void SetGraphicsLayerVisibility(string layerId, bool visible)
        {
            GraphicsLayerProxy graphicsLayer = GetGraphicsLayerProxy(layerId);
            graphicsLayer.Layer.Visible = visible;
        }

        public void SetGraphicsLayerOpacity(string layerId, double opacity)
        {
            GraphicsLayerProxy graphicsLayer = GetGraphicsLayerProxy(layerId);
            graphicsLayer.Layer.Opacity = opacity;
        }

        public void SetGraphicsLayerMinScale(string layerId, double minScale)
        {
            GraphicsLayerProxy graphicsLayer = GetGraphicsLayerProxy(layerId);
            // Turns a map scale into a map resolution at 96 DPI in the layer's own spatial
            // reference. The minimum scale (largest denominator) is stored as MaximumResolution.
            graphicsLayer.Layer.MaximumResolution = ESRI.ArcGIS.Client.Geometry.Geometry.GetResolution(minScale, graphicsLayer.Layer.SpatialReference, 96.0);
        }

        public void SetGraphicsLayerMaxScale(string layerId, double maxScale)
        {
            GraphicsLayerProxy graphicsLayer = GetGraphicsLayerProxy(layerId);
            // The maximum scale is stored as MinimumResolution, converted at the same 96 DPI.
            graphicsLayer.Layer.MinimumResolution = ESRI.ArcGIS.Client.Geometry.Geometry.GetResolution(maxScale, graphicsLayer.Layer.SpatialReference, 96.0);
        }

        /// <summary>
        /// Adds graphics to the layer.
        /// </summary>
        /// <param name="layerId">Id of the graphics layer.</param>
        /// <param name="graphics">Graphics to add.</param>
        public void AddGraphics(string layerId, IList<ESRI.ArcGIS.Client.Graphic> graphics)
        {
            // The graphics calls below delegate to the layer's proxy after the lookup, so an
            // unknown layer id throws InvalidOperationException before any graphic is touched.
            GetGraphicsLayerProxy(layerId).AddGraphics(graphics);
        }

        public void InsertGraphic(string layerId, int index, ESRI.ArcGIS.Client.Graphic graphic)
        {
            GetGraphicsLayerProxy(layerId).InsertGraphic(index, graphic);
        }
        
        public void UpdateGraphics(string layerId, List<ESRI.ArcGIS.Client.Graphic> graphics)
        {
            GetGraphicsLayerProxy(layerId).UpdateGraphics(graphics);
        }

        public void RemoveGraphic(string layerId, string graphicId)
        {
            GetGraphicsLayerProxy(layerId).RemoveGraphic(graphicId);
        }

        public void ClearGraphics(string layerId)
        {
            GetGraphicsLayerProxy(layerId).ClearGraphics();
        }

        /// <summary>
        /// Selects graphics in the map.
        /// </summary>
        /// <param name="dataSource">Data source containing the graphics.</param>
        /// <param name="objectIds">Ids of the graphics to select.</param>
        public void SelectFeaturesByIds(DataSource dataSource, IList<int> objectIds)
        {
            // The as cast gives null when the data source is not a FeatureSelectionDataSource, and
            // that null is passed on as is.
            MapWidgetViewModel.SelectGraphics(dataSource as FeatureSelectionDataSource, objectIds);
        }

        /// <summary>
        /// Being async void, callers cannot await this or catch its exceptions, and the token comes
        /// from a new source that is never cancelled.
        /// </summary>
        public async void SelectFeatures(DataSource datasource, Query query)
        {
            await MapWidgetViewModel.SelectGraphics(datasource, query, new System.Threading.CancellationTokenSource().Token);
        }

        public async void SelectFeaturesByDataSource(DataSource dataSource, Geometry geometry)
        {
            await MapWidgetViewModel.SelectGraphics(dataSource, geometry, new System.Threading.CancellationTokenSource().Token, true);
        }
        /// <summary>
        /// Clears the selection in the map.
        /// </summary>
        public void ClearSelection()
        {
            MapWidgetViewModel.ClearSelection();
        }

        public void ActivateDrawingToolbar(List<SketchShapeType> sketchShapeTypes, SketchShapeType selectedShapeType, bool autoDeactivate, string message, IAddinScriptHandler addinController)
        {
            // A drawing toolbar can replace only the default map toolbar; if an add-in toolbar is
            // already set, this throws. A null toolbar also fails this type test and throws.
            if (MapWidgetViewModel.Toolbar is MapToolbarViewModel)
            {
                var toolbar = new AddinWidgetToolbarViewModel(MapWidgetViewModel, sketchShapeTypes, selectedShapeType, addinController, autoDeactivate);
                toolbar.Message = message;
                MapWidgetViewModel.Toolbar = toolbar;
            }
            else
            {
                throw new System.InvalidOperationException("ToolView already active");
            }
        }

        public void DeActivateDrawingToolbar()
        {
            // Clears whatever toolbar is set, whether or not it came from ActivateDrawingToolbar.
            MapWidgetViewModel.Toolbar = null;
        }

        private GraphicsLayerProxy GetGraphicsLayerProxy(string id)
        {
            // An explicit check turns a missing id into InvalidOperationException with a readable
            // message.
            if (!_graphicsLayers.ContainsKey(id))
                throw new System.InvalidOperationException("GraphicsLayer not found");
            return _graphicsLayers[id];
        }

        private void ExtentChanged(object sender, ESRI.ArcGIS.Client.ExtentEventArgs e)
        {
            // The null check skips raising the event when nobody has subscribed.
            if (MapExtentChanged != null)
                MapExtentChanged(this, e);
        }

        public void Activate()
        {
            // If the view model or its map is null, no subscription is made and MapExtentChanged
            // never fires.
            if (MapWidgetViewModel != null && MapWidgetViewModel.Map != null)
                MapWidgetViewModel.Map.ExtentChanged += ExtentChanged;
        }

        public void Deactivate()
        {
            // Runs in order: unsubscribe from extent changes, clear the toolbar, then remove all
            // tracked layers from the map.
            if (MapWidgetViewModel != null && MapWidgetViewModel.Map != null)
                MapWidgetViewModel.Map.ExtentChanged -= ExtentChanged;
            DeActivateDrawingToolbar();
            // Copying the keys first is needed because RemoveGraphicsLayer removes entries, and
            // changing a dictionary while enumerating its Keys throws.
            List<string> ids = _graphicsLayers.Keys.ToList();
            foreach (var id in ids)
            {
                RemoveGraphicsLayer(id);
            }
            _graphicsLayers.Clear();
        }

        /// <summary>
        /// Sets the view model's input handler for the requested shape. Every callback passes false
        /// as the second argument, and a shape type not listed leaves the current handler in place.
        /// </summary>
        internal void InstallInputHandler(SketchShapeType geometryType, System.Action<ESRI.ArcGIS.Client.Geometry.Geometry, bool> completed)
        {
            switch (geometryType)
            {
                case SketchShapeType.Extent:
                    MapWidgetViewModel.InputHandler = new ESRI.ArcGIS.AppCore.InputHandlers.SketchEnvelope(geometry => completed(geometry, false));
                    break;
                case SketchShapeType.Circle:
                    MapWidgetViewModel.InputHandler = new ESRI.ArcGIS.AppCore.InputHandlers.SketchCircle(geometry => completed(geometry, false));
                    break;
                case SketchShapeType.Freehand_Polyline:
                case SketchShapeType.Freehand_Polygon:
                    MapWidgetViewModel.InputHandler = new ESRI.ArcGIS.AppCore.InputHandlers.FreehandLineInputHandler(
                        async line =>
                        {
                            // A null line from the freehand handler is ignored, so the completed
                            // callback is not called for it.
                            if (line != null)
                            {
                                if (geometryType == SketchShapeType.Freehand_Polyline)
                                {
                                    completed(line, false);
                                    return;
                                }

                                // Closes the first path by appending its first point to its end,
                                // changing the line in place. For example, points A, B, C become
                                // A, B, C, A; any later paths are not used.
                                line.Paths[0].Add(line.Paths[0][0]);
                                var polygon = new ESRI.ArcGIS.Client.Geometry.Polygon();
                                polygon.SpatialReference = line.SpatialReference;
                                polygon.Rings.Add(line.Paths[0]);

                                var graphic = new ESRI.ArcGIS.Client.Graphic() { Geometry = polygon };
                                // The closed polygon is simplified through the current input
                                // handler and awaited before being returned.
                                var simplified = await MapWidgetViewModel.InputHandler.Simplify(graphic);
                                Geometry geometryconfig = simplified;

                                // The simplified geometry is cast to Polygon, so a result of
                                // another geometry type throws InvalidCastException inside this
                                // async lambda.
                                completed((ESRI.ArcGIS.Client.Geometry.Polygon)geometryconfig, false);
                            }
                        });
                    break;
                case SketchShapeType.Polygon:
                    MapWidgetViewModel.InputHandler = new ESRI.ArcGIS.AppCore.InputHandlers.PolygonInputHandler(geometry => completed(geometry, false));
                    break;
                case SketchShapeType.Polyline:
                    MapWidgetViewModel.InputHandler = new ESRI.ArcGIS.AppCore.InputHandlers.PolylineInputHandler(geometry => completed(geometry, false));
                    break;
                case SketchShapeType.Point:
                    MapWidgetViewModel.InputHandler = new ESRI.ArcGIS.AppCore.InputHandlers.PointInputHandler(geometry => completed(geometry, false));
                    break;
                case SketchShapeType.Line:
                    MapWidgetViewModel.InputHandler = new ESRI.ArcGIS.AppCore.InputHandlers.LineInputHandler(geometry => completed(geometry, false));
                    break;
            }
        }
    }
}
