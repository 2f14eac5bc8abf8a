/*
 * Loads ArcGIS web maps and web map layers from portal items and hands back result objects that
 * carry either the loaded data or an Error, so most failures come back as values rather than
 * exceptions. GetWebMapViewModel turns an item id into a WebMapViewModel. GetWebmap reads the
 * item's JSON data and asks a Document to build a Map for the same item id. CreateWebmap wraps
 * GetWebmap, raising IsWebMapBeingMutated for its duration and optionally stripping basemap
 * layers. GetWebMapLayer builds a WebMapLayer from item data and fills any blank fields from the
 * item.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Bing;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Webmap
{
    internal static class WebmapHelper
    {
        public static async Task<WebMapViewModelResult> GetWebMapViewModel(string id, CancellationToken cancelToken)
        {
            // A null item means the lookup failed; the error message is formatted from a localized
            // resource with the id.
            ArcGISPortalItem item = await Portal.GetItem(id);
            if (item == null)
            {
                return new WebMapViewModelResult() { Error = new Exception(string.Format(Resources.Localization.StringResources.FailedToLoadWebmap, id))};
            }

            // A cancelled token makes this await throw rather than return an Error result, since
            // GetWebMapAsync marks its task canceled.
            ESRI.ArcGIS.Client.WebMap.WebMap webmap = await GetWebMapAsync(item, cancelToken);
            if (webmap == null)
            {
                return new WebMapViewModelResult() { Error = new Exception(string.Format(Resources.Localization.StringResources.WebmapNotFound, id)) };
            }

            WebMapViewModel webMapViewModel = await WebMapViewModel.LoadAsync(webmap, ESRI.ArcGIS.AppCore.Infrastructure.Portal.Instance, cancelToken, null, null);

            WebMapViewModelResult result = new WebMapViewModelResult();
            result.WebMapViewModel = webMapViewModel;
            result.ArcGISPortalItem = item;
            return result;
        }

        /// <summary>
        /// On failure only Error is set; on success Map, Webmap and ItemInfo are filled, and Error
        /// may still carry whatever the map load reported.
        /// </summary>
        internal class WebmapResult
        {
            public ESRI.ArcGIS.Client.WebMap.ItemInfo ItemInfo { get; set; }

            public ESRI.ArcGIS.Client.Map Map { get; set; }

            public ESRI.ArcGIS.Client.WebMap.WebMap Webmap { get; set; }

            public Exception Error { get; set; }
        }
        public static async Task<WebmapResult> GetWebmap(string id)
        {
            ArcGISPortalItem item = await Portal.GetItem(id);
            if (item == null)
            {
                return new WebmapResult() { Error = new Exception("Failed to load webmap item.")};
            }
            return await GetWebmap(item);
        }
       public static async Task<WebmapResult> GetWebmap(ArcGISPortalItem item)
        {
            // The item's data is fetched through the content browser view model; Data holds the
            // web map JSON text.
            ESRI.ArcGIS.AppCore.ContentBrowser.PortalItemViewModel viewModel = new AppCore.ContentBrowser.PortalItemViewModel(item);
            await viewModel.GetData();

            if (String.IsNullOrEmpty(viewModel.Data))
                return new WebmapResult(){Error = new Exception("Failed to load webmap item data.")};

            ESRI.ArcGIS.Client.WebMap.WebMap webMap = null;
            // Parse exceptions are swallowed so that a throw and a null result both end in the
            // same "Failed to load webmap." error.
            try
            {
                webMap = ESRI.ArcGIS.Client.WebMap.WebMap.FromJson(viewModel.Data);
            }
            catch { }
            if (webMap == null)
                return new WebmapResult() { Error = new Exception("Failed to load webmap.") };

            // The Map comes from a second request: Document loads it by item id from the sharing
            // content URL. "content" is appended directly, so SharingUrl must end with a
            // separator. The Bing key lets Bing basemap layers load.
            var document = new Document();
            document.ServerBaseUrl = Portal.SharingUrl + "content";
            document.BingToken = Portal.Instance.ArcGISPortalInfo.BingKey;
            var args = await GetMapAsync(document, item.Id);
            // Without a Map, the parsed web map is dropped and only the Document's error is
            // returned.
            if (args.Map == null)
                return new WebmapResult() { Error = args.Error };

            return new WebmapResult() { Webmap = webMap, Map = args.Map, Error = args.Error, ItemInfo = args.ItemInfo };
        }

        // True while CreateWebmap builds a map; a map widget's dialog starts no other build meanwhile.
        public static bool IsWebMapBeingMutated { get; private set; }

        // What the widget changes in the map built from its web map.
        internal class MapSettings
        {
            // Leaves the web map's basemap layers out of the map.
            public bool TurnOffBasemap { get; set; }
        }

        /// <summary>
        /// Builds the map of the web map with that id as the settings say.
        /// </summary>
        public static async Task<WebmapResult> CreateWebmap(string id, MapSettings settings, string uid)
        {
            // The flag is set before the first await, so callers see it at once; the finally block
            // clears it even when loading throws.
            IsWebMapBeingMutated = true;
            try
            {
                WebmapResult result = await GetWebmap(id);
                if (result.Map != null && settings.TurnOffBasemap)
                {
                    // ToList copies the matching layers first, because removing from Layers while
                    // the Where query enumerates it would break the enumeration.
                    foreach (Layer layer in result.Map.Layers.Where(Document.GetIsBaseMap).ToList())
                        result.Map.Layers.Remove(layer);
                }
                return result;
            }
            finally
            {
                IsWebMapBeingMutated = false;
            }
        }

        // A basemap is known by its title, as the basemap gallery lists it.
        public static string GetBasemapId(BaseMap basemap)
        {
            return basemap == null ? null : basemap.Title;
        }

        private static Task<ESRI.ArcGIS.Client.WebMap.WebMap> GetWebMapAsync(ArcGISPortalItem item, CancellationToken cancelToken)
        {
            var tcs = new TaskCompletionSource<ESRI.ArcGIS.Client.WebMap.WebMap>();
            // The callback's error argument is not used, so a failed load surfaces as a null web
            // map. The token is checked only when the callback fires; it does not abort the load.
            ESRI.ArcGIS.Client.WebMap.WebMap.FromPortalItemAsync(item, (webMap, e) =>
            {
                if (cancelToken.IsCancellationRequested)
                {
                    tcs.TrySetCanceled();
                    return;
                }
                tcs.TrySetResult(webMap);
            });

            return tcs.Task;
        }

        private static Task<GetMapCompletedEventArgs> GetMapAsync(Document document, string itemId)
        {
            var tcs = new TaskCompletionSource<GetMapCompletedEventArgs>();
            // The handler is attached before GetMapAsync starts so a synchronous completion is not
            // missed, and TrySetResult ignores any later events.
            document.GetMapCompleted += (sender, e) => tcs.TrySetResult(e);
            document.GetMapAsync(itemId, null);
            return tcs.Task;
        }

        public static async Task<WebMapLayerResult> GetWebMapLayer(ArcGISPortalItem item, string featureServiceUrl)
        {
            ESRI.ArcGIS.AppCore.ContentBrowser.PortalItemViewModel viewModel = new AppCore.ContentBrowser.PortalItemViewModel(item);
            await viewModel.GetData();

            WebMapLayer webMapLayer = null;
            // Empty data gives a new blank layer, while data that parses to null is an error.
            if (!String.IsNullOrEmpty(viewModel.Data))
            {
                webMapLayer = WebMapLayer.FromJson(viewModel.Data);
                if (webMapLayer == null)
                    return new WebMapLayerResult() { Error = new Exception("Failed to load WebMapLayer.") };
            }

            if (webMapLayer == null)
            {
                webMapLayer = new WebMapLayer();
            }

            // Only blank fields are filled, so values already in the layer JSON win. Url prefers
            // the layer's own URL, then featureServiceUrl, then item.Url; with blank JSON Url and
            // blank featureServiceUrl, item.Url is used.
            if (string.IsNullOrEmpty(webMapLayer.ItemId))
                webMapLayer.ItemId = item.Id;
            if (string.IsNullOrEmpty(webMapLayer.Title))
                webMapLayer.Title = item.Title;
            if (string.IsNullOrEmpty(webMapLayer.Url))
                webMapLayer.Url = String.IsNullOrEmpty(featureServiceUrl) ? item.Url : featureServiceUrl;
            // A layer with no id gets a fresh GUID string, so each call yields a different id.
            if (string.IsNullOrEmpty(webMapLayer.Id))
                webMapLayer.Id = Guid.NewGuid().ToString();

            WebMapLayerResult result = new WebMapLayerResult();
            result.WebMapLayer = webMapLayer;
            result.ArcGISPortalItem = item;
            return result;
        }
    }

    /// <summary>
    /// Pairs the loaded view model with its portal item, or carries only Error on failure.
    /// </summary>
    class WebMapViewModelResult
    {
        public ESRI.ArcGIS.Client.WebMap.WebMapViewModel WebMapViewModel { get; set; }
        public ArcGISPortalItem ArcGISPortalItem { get; set; }
        public Exception Error { get; set; }
    }
    class WebMapLayerResult
    {
        public ESRI.ArcGIS.Client.WebMap.WebMapLayer WebMapLayer { get; set; }
        public ArcGISPortalItem ArcGISPortalItem { get; set; }
        public Exception Error { get; set; }
    }
}
