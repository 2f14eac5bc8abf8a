using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    /// <summary>
    /// The description a map or feature service gives of itself: its version, title and layers.
    /// </summary>
    internal class FeatureService
    {
        public string Url { get; private set; }

        public string Title { get; private set; }

        public double Version { get; private set; }

        public FeatureLayerDescription[] Layers { get; private set; }

        /// <summary>
        /// Null when the service cannot be reached or answers with an error.
        /// </summary>
        public static async Task<FeatureService> GetServiceInfo(string url)
        {
            var serviceUrl = Path(url);
            var json = await WebUtil.ArcGISGetAsync(serviceUrl + "?f=json");
            var info = json == null ? null : new JavaScriptSerializer().DeserializeObject(json) as Dictionary<string, object>;
            if (info == null || info.ContainsKey("error"))
                return null;

            object value;
            var documentInfo = info.TryGetValue("documentInfo", out value) ? value as Dictionary<string, object> : null;
            string title = null;
            if (documentInfo != null && documentInfo.TryGetValue("Title", out value))
                title = value as string;
            if (string.IsNullOrEmpty(title) && info.TryGetValue("mapName", out value))
                title = value as string;

            var layers = info.TryGetValue("layers", out value) && value is IEnumerable ? (IEnumerable)value : new object[0];
            return new FeatureService
            {
                Url = serviceUrl,
                Title = title,
                Version = info.TryGetValue("currentVersion", out value) ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : 0,
                Layers = layers.OfType<Dictionary<string, object>>().Select(FeatureLayerDescription.FromJson).ToArray()
            };
        }

        public static string BuildSublayerUrl(string url, int id)
        {
            return Path(url) + "/" + id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True when the last part of the path is a layer id, e.g. ".../FeatureServer/3".
        /// </summary>
        public static bool IsSublayerUrl(string url)
        {
            var path = Path(url);
            int id;
            return int.TryParse(path.Substring(path.LastIndexOf('/') + 1), NumberStyles.None, CultureInfo.InvariantCulture, out id);
        }

        /// <summary>
        /// The service url of a layer url; other urls come back without query and trailing slash.
        /// </summary>
        public static string GetServerUrl(string url)
        {
            var path = Path(url);
            return IsSublayerUrl(path) ? path.Substring(0, path.LastIndexOf('/')) : path;
        }

        private static string Path(string url)
        {
            return url.Split('?')[0].TrimEnd('/');
        }
    }

    internal class FeatureLayerDescription
    {
        public int Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The ids of the layers in a group layer; null for other layers.
        /// </summary>
        public int[] SubLayerIds { get; private set; }

        internal static FeatureLayerDescription FromJson(Dictionary<string, object> json)
        {
            object value;
            var subLayerIds = json.TryGetValue("subLayerIds", out value) && value is IEnumerable
                ? ((IEnumerable)value).Cast<object>().Select(id => Convert.ToInt32(id, CultureInfo.InvariantCulture)).ToArray()
                : null;
            return new FeatureLayerDescription
            {
                Id = Convert.ToInt32(json["id"], CultureInfo.InvariantCulture),
                Name = json.TryGetValue("name", out value) ? value as string : null,
                SubLayerIds = subLayerIds
            };
        }
    }
}
