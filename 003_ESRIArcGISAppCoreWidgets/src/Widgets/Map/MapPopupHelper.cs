using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    /// <summary>
    /// Finds the features a map popup shows: one given feature, or the features of the map's
    /// visible feature layers at a point.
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

        // Null when no visible feature layer has a feature at the point.
        public Task<FeaturePopupResult> ShowFeaturePopupsAtLocationAsync(MapPoint mapPoint)
        {
            var result = new FeaturePopupResult();
            foreach (var layer in _mapWidget.Layers.OfType<FeatureLayer>().Where(l => l.Visible).Reverse())
                foreach (var feature in _mapWidget.FindGraphics(layer, mapPoint).Where(g => g != null))
                    result.Add(feature);
            return Task.FromResult(result.Count > 0 ? result : null);
        }
    }

    internal static class FeaturePopupHelper
    {
        // Attribute that holds a feature's own popup info.
        public const string PopupInfo = "PopupInfo";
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
