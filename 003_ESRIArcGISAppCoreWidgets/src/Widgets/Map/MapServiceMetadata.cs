using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    internal static class MapServiceMetadata
    {
        /// <summary>
        /// The sublayers a dynamic map service describes.
        /// </summary>
        internal class WebServiceInfo
        {
            public WebServiceInfo(FeatureLayerDescription[] layers)
            {
                Layers = layers ?? new FeatureLayerDescription[0];
            }

            public FeatureLayerDescription[] Layers { get; private set; }
        }

        /// <summary>
        /// Service descriptions read once per service URL.
        /// </summary>
        internal static class WebServiceMetadataCache
        {
            private static readonly ConcurrentDictionary<string, Task<WebServiceInfo>> _cache = new ConcurrentDictionary<string, Task<WebServiceInfo>>(StringComparer.OrdinalIgnoreCase);

            public static Task<WebServiceInfo> GetDynamicMapServiceMetadata(string url)
            {
                return _cache.GetOrAdd(url, async u =>
                {
                    var service = await FeatureService.GetServiceInfo(u);
                    return new WebServiceInfo(service != null ? service.Layers : null);
                });
            }
        }
    }

    internal static class IsolatedStorageHelper
    {
        // The folder under the user's local application data where the dashboard keeps its files.
        public static string GetStoragePath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OperationsDashboard");
        }
    }
}
