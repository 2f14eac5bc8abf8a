using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    /// <summary>
    /// Finds the features a map popup shows: one given feature, or the features of the map's
    /// layers that support popups at a point, whose data sources have popup info.
    /// </summary>
    internal class MapPopupHelper
    {
        private readonly MapWidgetViewModel _mapWidget;

        public MapPopupHelper(MapWidgetViewModel mapWidget)
        {
            _mapWidget = mapWidget;
        }

        // Null when the data source has no popup to show.
        public Task<FeaturePopupResult> ShowFeaturePopupAsync(DataSource dataSource, Graphic feature)
        {
            if (dataSource == null || feature == null || dataSource.GetOrMakePopupInfo() == null)
                return Task.FromResult<FeaturePopupResult>(null);
            return Task.FromResult(new FeaturePopupResult { feature });
        }

        // Null when no visible layer that supports popups has a feature at the point. Feature
        // layers are hit-tested on the map; dynamic, tiled and image service layers are
        // identified through IdentifyHelper.
        public async Task<FeaturePopupResult> ShowFeaturePopupsAtLocationAsync(MapPoint mapPoint)
        {
            var result = new FeaturePopupResult();
            foreach (var layer in _mapWidget.Layers.Where(l => l.Visible && _mapWidget.SupportsPopups(l)).Reverse().ToList())
            {
                var webmapLayer = _mapWidget.WebMap.FindLayer(layer);
                IEnumerable<Tuple<Graphic, DataSource>> features;
                if (layer is FeatureLayer)
                {
                    var dataSource = _mapWidget.FindDataSource((FeatureLayer)layer);
                    features = dataSource == null ? null : _mapWidget.FindGraphics((FeatureLayer)layer, mapPoint)
                        .Where(g => g != null).Select(g => Tuple.Create(g, (DataSource)dataSource));
                }
                else if (webmapLayer == null)
                    continue;
                else if (layer is ArcGISImageServiceLayer)
                    features = await IdentifyHelper.IdentifyFeatures(_mapWidget, _mapWidget.PopupDataSources, mapPoint, (ArcGISImageServiceLayer)layer, webmapLayer);
                else
                    features = await IdentifyHelper.IdentifyFeatures(_mapWidget, _mapWidget.ProvidedFeatureLayerDataSources, _mapWidget.PopupDataSources, mapPoint, layer, webmapLayer);
                if (features == null)
                    continue;
                foreach (var feature in features)
                {
                    if (feature.Item2.GetOrMakePopupInfo() == null)
                        continue;
                    result.Add(feature.Item1);
                }
            }
            return result.Count > 0 ? result : null;
        }
    }

    internal static class MapGeometryResult
    {
        // Cancels the geometry query that is running, if any.
        public static CancellationTokenSource QueryCancelTokenSource { get; set; } = new CancellationTokenSource();
    }

    /// <summary>
    /// A media element of a layer's popup, as the web map describes it.
    /// </summary>
    internal class FeaturePopupAttachment
    {
        public string AttachmentField { get; set; }
        public string DisplayType { get; set; }
        public string Title { get; set; }
        public string Caption { get; set; }
        public string HyperLink { get; set; }
    }
}
