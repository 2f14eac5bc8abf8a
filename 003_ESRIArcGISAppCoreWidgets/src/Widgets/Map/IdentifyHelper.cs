/*
 * Identifies the features under a map point on dynamic, tiled and image service layers, and pairs
 * each returned Graphic with a DataSource that supplies its popup. All three public methods share
 * one static list of IdentifyOperation objects: each call cancels and clears the earlier
 * operations before it starts its own, so only the latest request keeps running. A sublayer's data
 * source is looked up in the caller's list first, then in the popup dictionary, and is otherwise
 * built from a newly initialized FeatureLayer and stored in that dictionary. Both IdentifyFeatures
 * overloads show a marker at the clicked point on a separate feedback layer and remove it before
 * they return a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Mapping;
using ESRI.ArcGIS.AppCore.Widgets.Resources;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.Client.WebMap;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    /// <summary>
    /// Provides a set of helper methods for Identifying and FindingFeatures for Dynamic and Image services
    /// </summary>
    internal class IdentifyHelper
    {
        // Stores ongoing Identify operations
        private static readonly List<IdentifyOperation> _identifyOperations = new List<IdentifyOperation>();

        /// <summary>
        /// These are static, so only one feedback marker exists across all calls, and AddFeedback
        /// replaces any earlier one.
        /// </summary>
        private static Graphic _feedback;
        private static GraphicsLayer _feedbackLayer;

        /// <summary>
        /// Performs an Identify against the DynamicMapServiceLayer with an option to use already known FeatureLayerDataSources.
        /// </summary>
        public static async Task<IEnumerable<Tuple<Graphic, DataSource>>> IdentifyFeatures(
            MapWidgetViewModel mapWidget,
            IEnumerable<FeatureLayerDataSource> providedLayerDataSources,
            Dictionary<string, FeaturePopupDataSource> popupDatasources,
            MapPoint location, Layer layer, WebMapLayer webmapLayer)
        {
            // Only dynamic and tiled map service layers pass this check; any other layer type
            // throws.
            if (!(layer is ArcGISDynamicMapServiceLayer) && !(layer is ArcGISTiledMapServiceLayer))
                throw new ArgumentException("Layer type not supported for IdentifyFeatures");

            var dynamicLayer = layer as ArcGISDynamicMapServiceLayer;
            var tiledLayer = layer as ArcGISTiledMapServiceLayer;

            // If dynamicLayer is null, the check above guarantees that tiledLayer is not.
            var layerInfos = dynamicLayer != null ? dynamicLayer.Layers : tiledLayer.Layers;

            // This returns null rather than an empty list, and it happens before any running
            // operations are cancelled or a marker is shown.
            if (layerInfos == null) return null;

            // Stop any ongoing identify operations
            foreach (var operation in _identifyOperations)
                operation.Cancel();
            _identifyOperations.Clear();

            AddFeedback(mapWidget, location);

            var features = new List<Tuple<Graphic, DataSource>>();

            foreach (var layerInfo in layerInfos)
            {
                // A null VisibleLayers list on a dynamic layer counts as every sublayer being
                // visible. Sublayers outside the map's current scale range are skipped as well.
                if ((dynamicLayer != null && dynamicLayer.VisibleLayers != null &&
                     !dynamicLayer.VisibleLayers.Contains(layerInfo.ID))
                    || (tiledLayer != null && !tiledLayer.GetLayerVisibility(layerInfo.ID))
                    || !mapWidget.Map.IsLayerInVisibleScaleRange(layerInfo))
                    continue;

                string subLayerUrl;
                WebMapSubLayer subLayer = webmapLayer.GetSublayer(layerInfo.ID);
                // The sublayer's own URL takes priority; for example, a service URL ending in
                // MapServer with sublayer ID 3 falls back to ".../MapServer/3". That URL both
                // targets the query and keys the data source lookups.
                if (subLayer != null && !string.IsNullOrEmpty(subLayer.LayerUrl))
                {
                    subLayerUrl = subLayer.LayerUrl;
                }
                else
                {
                    subLayerUrl = webmapLayer.Url + "/" + layerInfo.ID;
                }

                PopupInfo popupInfo = await webmapLayer.GetSublayerPopupInfo(layerInfo.ID);
                // Sublayers that have no popup configured are not identified at all.
                if (popupInfo == null) continue;

                DataSource dataSource;
                // Matching against the caller's data sources ignores case.
                dataSource = providedLayerDataSources.FirstOrDefault(ds => String.Compare(ds.FeatureLayer.Url, subLayerUrl, true) == 0);
                if (dataSource == null && popupDatasources.ContainsKey(subLayerUrl))
                {
                    dataSource = popupDatasources[subLayerUrl];
                }
                if (dataSource == null)
                {
                    FeatureLayer workingLayer = await GetFeatureLayer(subLayerUrl);
                    // A sublayer whose FeatureLayer fails to initialize is skipped without an
                    // error.
                    if (workingLayer == null) continue;

                    dataSource = new FeaturePopupDataSource(popupInfo, workingLayer.LayerInfo.Fields, workingLayer);
                    // Caching the data source here means later identifies on the same URL skip the
                    // FeatureLayer initialization.
                    popupDatasources[subLayerUrl] = dataSource as FeaturePopupDataSource;
                }

                IdentifyOperation operation = new IdentifyOperation();
                // Registering the operation lets a later call cancel it.
                _identifyOperations.Add(operation);

                // The sublayer's definition expression is passed as the where clause, so results
                // follow the same filter the sublayer applies.
                IEnumerable<Graphic> response =
                    await operation.Identify(mapWidget.Map, location, subLayerUrl,
                        subLayer != null && subLayer.LayerDefinition != null
                            ? subLayer.LayerDefinition.DefinitionExpression : null);

                if (response != null)
                {
                    // Every graphic from this sublayer is paired with that sublayer's data source;
                    // AddRange enumerates the pairs at once.
                    var responseWithDs = response.Select(f => Tuple.Create(f, dataSource));
                    features.AddRange(responseWithDs);
                }
            }

            RemoveFeedback(mapWidget);
            return features;
        }

        /// <summary>
        /// Performs an Identify against the ImageServiceMapLayer with an option to use already known FeatureLayerDataSources.
        /// </summary>
        public static async Task<IEnumerable<Tuple<Graphic, DataSource>>> IdentifyFeatures(
            MapWidgetViewModel mapWidget, Dictionary<string, FeaturePopupDataSource> popupDataSources,
            MapPoint location, ArcGISImageServiceLayer layer, WebMapLayer webmapLayer)
        {
            var features = new List<Tuple<Graphic, DataSource>>();

            // Stop any ongoing identify operations
            foreach (var op in _identifyOperations)
                op.Cancel();
            _identifyOperations.Clear();
            AddFeedback(mapWidget, location);

            // The popup is looked up by the layer ID; when there is none, the marker is removed
            // and null is returned.
            PopupInfo popupInfo = await webmapLayer.GetPopupInfo(layer.ID);

            if (popupInfo == null)
            {
                RemoveFeedback(mapWidget);
                return null;
            }
            // Here the cache is keyed by the image layer's URL, and the cached entry is reused
            // without checking it against the new popupInfo.
            if (!popupDataSources.ContainsKey(layer.Url))
            {
                FeatureLayer workingLayer = await GetFeatureLayer(layer.Url);
                if (workingLayer == null)
                {
                    RemoveFeedback(mapWidget);
                    return null;
                }
                popupDataSources[layer.Url] = new FeaturePopupDataSource(popupInfo, workingLayer.LayerInfo.Fields, workingLayer);
            }
            DataSource dataSource = popupDataSources[layer.Url];

            IdentifyOperation operation = new IdentifyOperation();
            _identifyOperations.Add(operation);
            // No where clause is applied to image service identifies.
            IEnumerable<Graphic> response = await operation.Identify(mapWidget.Map, location, layer.Url, null);
            if (response != null)
            {
                var responseWithDs = response.Select(f => Tuple.Create(f, dataSource));
                features.AddRange(responseWithDs);
            }

            RemoveFeedback(mapWidget);
            return features;
        }

        /// <summary>
        /// Peforms an Identify operation restricted to a DynamicMapServiceDataSource using a where clause.
        /// </summary>
        public static async Task<IEnumerable<Graphic>> FindFeatures(MapWidgetViewModel mapWidget,
            DynamicMapServiceDataSource dataSource, MapPoint location, string where)
        {
            // Stop any ongoing identify operations
            foreach (var op in _identifyOperations)
                op.Cancel();
            _identifyOperations.Clear();

            IdentifyOperation operation = new IdentifyOperation();
            _identifyOperations.Add(operation);
            // This path shows no feedback marker, but it still cancels identifies started by
            // either IdentifyFeatures overload.
            return await operation.Identify(mapWidget.Map, location, dataSource.FeatureLayer.Url, where);
        }

        private static async Task<FeatureLayer> GetFeatureLayer(string url)
        {
            FeatureLayer workingLayer = new FeatureLayer() { Url = url };
            await workingLayer.InitializeLayer(false);
            // Callers treat a null result as a reason to skip the layer.
            return workingLayer.InitializationFailure == null ? workingLayer : null;
        }

        internal static void AddFeedback(MapWidgetViewModel mapWidget, MapPoint mapPoint)
        {
            // Removing the previous layer first keeps at most one feedback layer on the map.
            RemoveFeedback(mapWidget);
            _feedback = new Graphic() { Geometry = mapPoint, Symbol = AppResources.Dictionary["IdentifyIndicator"] as Symbol };
            _feedbackLayer = mapWidget.Map.CreateFeedbackLayer();
            _feedbackLayer.Graphics.Add(_feedback);
        }

        internal static void RemoveFeedback(MapWidgetViewModel mapWidget)
        {
            if (_feedbackLayer != null)
            {
                // Only the layer is removed from the map; _feedback keeps pointing at its last
                // graphic until AddFeedback replaces it.
                mapWidget.Map.Layers.Remove(_feedbackLayer);
                _feedbackLayer = null;
            }
        }
    }
}
