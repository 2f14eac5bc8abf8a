// Stand-in for the mapping runtime's web map reader: web map JSON, read from a portal item's data, into plain values; the map
// built from it holds its layers undrawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Portal;

namespace ESRI.ArcGIS.Client.WebMap
{
    public class WebMap
    {
        IDictionary<string, object> _json;
        public List<WebMapLayer> OperationalLayers { get; set; } = new List<WebMapLayer>();
        public BaseMap BaseMap { get; set; } = new BaseMap();
        public BaseMap Basemap => BaseMap;
        // The basemaps the service the web map is shown from offers; none unless set.
        public WebMapServiceInfo Service { get; set; }
        public List<Bookmark> Bookmarks { get; set; } = new List<Bookmark>();
        public LayerMapping MapOperationalLayers { get; } = new LayerMapping();

        public object GetCustomProperty(string name) => _json != null && _json.TryGetValue(name, out var v) ? v : null;
        public WebMapLayer FindLayer(string id) => OperationalLayers.Concat(BaseMap.Layers).FirstOrDefault(l => l.Id == id);
        public WebMapLayer FindLayer(Layer layer) => layer == null ? null : MapOperationalLayers.Find(layer) ?? FindLayer(layer.ID);

        public static WebMap FromJson(string json)
        {
            var d = JsonRead.Parse(json);
            if (d == null) return null;
            var baseMap = d.Obj("baseMap");
            return new WebMap
            {
                _json = d,
                OperationalLayers = d.List("operationalLayers").Select(WebMapLayer.Read).ToList(),
                BaseMap = new BaseMap { Title = baseMap.Str("title"), Layers = baseMap.List("baseMapLayers").Select(WebMapLayer.Read).ToList() },
                Bookmarks = d.List("bookmarks").Select(b => new Bookmark { Name = b.Str("name"), Extent = Geometry.Geometry.FromDictionary(b.Obj("extent")) as Envelope }).ToList(),
            };
        }

        // The item's data read as a web map.
        public static void FromPortalItemAsync(ArcGISPortalItem item, Action<WebMap, Exception> callback) =>
            item.GetItemDataAsync(null, (stream, error) =>
            {
                if (error != null) { callback(null, error); return; }
                WebMap webMap;
                try { using (var reader = new System.IO.StreamReader(stream)) webMap = FromJson(reader.ReadToEnd()); }
                catch (Exception e) { callback(null, e); return; }
                callback(webMap, webMap == null ? new InvalidOperationException("The data of item " + item.Id + " is not a web map.") : null);
            });
    }

    public class LayerMapping
    {
        readonly List<KeyValuePair<WebMapLayer, Layer>> _pairs = new List<KeyValuePair<WebMapLayer, Layer>>();
        public void Insert(WebMapLayer webMapLayer, Layer layer) => _pairs.Add(new KeyValuePair<WebMapLayer, Layer>(webMapLayer, layer));
        internal WebMapLayer Find(Layer layer) => _pairs.FirstOrDefault(p => p.Value == layer).Key;
    }

    public class WebMapServiceInfo
    {
        public List<BaseMap> Basemaps { get; set; } = new List<BaseMap>();
    }

    public class BaseMap
    {
        public string Title { get; set; }
        public List<WebMapLayer> Layers { get; set; } = new List<WebMapLayer>();
        public bool IsReference(Layer layer) => layer != null && Layers.Any(l => l.IsReference && l.Id == layer.ID);
    }

    public class WebMapLayer
    {
        public string Id { get; set; }
        public string ID { get => Id; set => Id = value; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string ItemId { get; set; }
        public bool IsReference { get; set; }
        public bool ShowLegend { get; set; } = true;
        public double MinimumScale { get; set; }
        public double MaximumScale { get; set; }
        public TimeSpan? RefreshInterval { get; set; }
        public PopupInfo PopUpInfo { get; set; }
        public FeatureFilter FeatureFilter { get; set; }
        public List<WebMapSubLayer> SubLayers { get; set; }

        public WebMapSubLayer GetSublayer(int id) => SubLayers?.FirstOrDefault(s => s.Id == id);
        public Task<PopupInfo> GetPopupInfo(string layerId) => Task.FromResult(PopUpInfo);
        public Task<PopupInfo> GetPopupInfo(string layerName, int sublayerId) => Task.FromResult(GetSublayer(sublayerId)?.PopupInfo ?? PopUpInfo);
        public Task<PopupInfo> GetSublayerPopupInfo(int sublayerId) => Task.FromResult(GetSublayer(sublayerId)?.PopupInfo);

        public static WebMapLayer FromJson(string json) { var d = JsonRead.Parse(json); return d == null ? null : Read(d); }
        internal static WebMapLayer Read(IDictionary<string, object> d)
        {
            var filter = d.Obj("featureFilter");
            var interval = d.Num("refreshInterval");
            return new WebMapLayer
            {
                Id = d.Str("id"), Title = d.Str("title"), Url = d.Str("url"), ItemId = d.Str("itemId"),
                IsReference = d.Bool("isReference") ?? false, ShowLegend = d.Bool("showLegend") ?? true,
                MinimumScale = d.Num("minScale"), MaximumScale = d.Num("maxScale"),
                RefreshInterval = interval > 0 ? TimeSpan.FromMinutes(interval) : (TimeSpan?)null,
                PopUpInfo = PopupInfo.Read(d.Obj("popupInfo")),
                FeatureFilter = filter == null ? null : new FeatureFilter { FilterBlocks = filter.List("filterBlocks").ToList() },
                SubLayers = d.ContainsKey("layers") ? d.List("layers").Select(s => new WebMapSubLayer
                {
                    Id = (int)s.Num("id"), LayerUrl = s.Str("layerUrl"), PopupInfo = PopupInfo.Read(s.Obj("popupInfo")), LayerDefinition = LayerDefinition.Read(s.Obj("layerDefinition"))
                }).ToList() : null,
            };
        }
    }

    public class WebMapSubLayer
    {
        public int Id { get; set; }
        public string LayerUrl { get; set; }
        public PopupInfo PopupInfo { get; set; }
        public LayerDefinition LayerDefinition { get; set; }
    }

    public class LayerDefinition
    {
        public string DefinitionExpression { get; set; }
        public DrawingInfo DrawingInfo { get; set; }
        internal static LayerDefinition Read(IDictionary<string, object> d)
        {
            // Whatever renderer the JSON holds becomes an empty SimpleRenderer with no symbol,
            // where the runtime builds the simple, unique value or class breaks renderer the JSON
            // describes.
            var renderer = d.Obj("drawingInfo").Obj("renderer");
            return d == null ? null : new LayerDefinition
            {
                DefinitionExpression = d.Str("definitionExpression"),
                DrawingInfo = renderer == null ? null : new DrawingInfo { Renderer = new SimpleRenderer() },
            };
        }
    }

    public class DrawingInfo
    {
        public IRenderer Renderer { get; set; }
    }

    public class SimpleRenderer : IRenderer
    {
    }

    public class FeatureFilter
    {
        public List<IDictionary<string, object>> FilterBlocks { get; set; } = new List<IDictionary<string, object>>();
    }

    public class PopupInfo
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public ObservableCollection<FieldInfo> FieldInfos { get; set; } = new ObservableCollection<FieldInfo>();
        public bool ShowAttachments { get; set; }
        public bool ShowGeometry { get; set; }
        public List<MediaInfo> MediaInfos { get; set; } = new List<MediaInfo>();
        public IEnumerable<string> GetVisibleFieldNames() => FieldInfos.Where(f => f.Visible).Select(f => f.FieldName);

        internal static PopupInfo Read(IDictionary<string, object> d) => d == null ? null : new PopupInfo
        {
            Title = d.Str("title"),
            Description = d.Str("description"),
            ShowAttachments = d.Bool("showAttachments") ?? false,
            FieldInfos = new ObservableCollection<FieldInfo>(d.List("fieldInfos").Select(f =>
            {
                var format = f.Obj("format");
                return new FieldInfo
                {
                    FieldName = f.Str("fieldName"), Label = f.Str("label"), Visible = f.Bool("visible") ?? false, IsEditable = f.Bool("isEditable") ?? false,
                    Format = format == null ? null : new FormatInfo { NumDecimalPlaces = (int)format.Num("places"), ShowDigitSeparator = format.Bool("digitSeparator"), DateFormat = format.Str("dateFormat") }
                };
            })),
            MediaInfos = d.List("mediaInfos").Select(m => new MediaInfo
            {
                Item = new MediaItem { Title = m.Str("title"), Caption = m.Str("caption"), DisplayType = m.Str("type"), AttachmentField = m.Obj("value").Str("attachmentField"), LinkUrl = m.Obj("value").Str("linkURL") }
            }).ToList(),
        };
    }

    public class MediaInfo
    {
        public MediaItem Item { get; set; }
    }

    public class MediaItem
    {
        public string Title { get; set; }
        public string Caption { get; set; }
        public string DisplayType { get; set; }
        public string AttachmentField { get; set; }
        internal string LinkUrl { get; set; }
        public string GetHyperLink() => LinkUrl;
    }

    public class FieldInfo
    {
        public string FieldName { get; set; }
        public string Label { get; set; }
        public bool Visible { get; set; }
        public bool IsEditable { get; set; }
        public FormatInfo Format { get; set; }
    }

    public class FormatInfo
    {
        public string DateFormat { get; set; }
        public int NumDecimalPlaces { get; set; }
        public bool? ShowDigitSeparator { get; set; }
    }

    public class Bookmark
    {
        public string Name { get; set; }
        public Envelope Extent { get; set; }
    }

    /// <summary>
    /// Empty here and never set on the event args; the runtime's item info carries the portal
    /// item's details, such as its title.
    /// </summary>
    public class ItemInfo
    {
    }

    public class GetMapCompletedEventArgs : EventArgs
    {
        public Map Map { get; set; }
        public ItemInfo ItemInfo { get; set; }
        public Exception Error { get; set; }
    }

    public class Document
    {
        public string ServerBaseUrl { get; set; }
        /// <summary>
        /// Never read here, so no Bing layer gets a key or is built; the runtime uses it for the
        /// web map's Bing layers.
        /// </summary>
        public string BingToken { get; set; }
        public event EventHandler<GetMapCompletedEventArgs> GetMapCompleted;

        // Reads the item's web map data under ServerBaseUrl (the portal's content url) and builds the map's layers from it.
        public async void GetMapAsync(string itemId, object userToken)
        {
            var args = new GetMapCompletedEventArgs();
            try
            {
                var dataUrl = ServerBaseUrl.TrimEnd('/') + "/items/" + itemId + "/data";
                var data = System.Text.Encoding.UTF8.GetString(Rest.Data(await Rest.Bytes(dataUrl, null, false, null, CancellationToken.None), dataUrl));
                var webMap = WebMap.FromJson(data) ?? throw new InvalidOperationException("The data of item " + itemId + " is not a web map.");
                var map = new Map();
                foreach (var layer in webMap.BaseMap.Layers)
                    map.Layers.Add(CreateLayer(layer, true));
                foreach (var layer in webMap.OperationalLayers)
                    map.Layers.Add(CreateLayer(layer, false));
                args.Map = map;
            }
            catch (Exception e)
            {
                args.Error = e;
            }
            GetMapCompleted?.Invoke(this, args);
        }

        static Layer CreateLayer(WebMapLayer webMapLayer, bool isBasemap)
        {
            var url = webMapLayer.Url ?? "";
            Layer layer;
            // The layer class comes from the URL alone, and only feature, image, tiled and dynamic
            // layers are made. For example, a URL ending in /MapServer/3 gives a feature layer,
            // and a basemap ending in /MapServer gives a tiled one. The runtime also builds KML,
            // GeoRSS, WMS, CSV and Bing layers from their layer types.
            if (System.Text.RegularExpressions.Regex.IsMatch(url, @"/(Feature|Map)Server/\d+/?$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                layer = new FeatureLayer { Url = url };
            else if (url.IndexOf("/ImageServer", StringComparison.OrdinalIgnoreCase) >= 0)
                layer = new ArcGISImageServiceLayer { Url = url };
            else if (isBasemap)
                layer = new ArcGISTiledMapServiceLayer { Url = url };
            else
                layer = new ArcGISDynamicMapServiceLayer { Url = url };
            layer.ID = webMapLayer.Id;
            layer.DisplayName = webMapLayer.Title;
            layer.IsBasemap = isBasemap;
            return layer;
        }

        public static bool GetIsBaseMap(Layer layer) => layer != null && layer.IsBasemap;
    }

    public class WebMapViewModel
    {
        /// <summary>
        /// Never loads anything: it returns an empty view model, or a cancelled task if
        /// cancellation was already asked for. It ignores the web map, portal, proxy and
        /// credentials that the runtime loads the map with.
        /// </summary>
        public static Task<WebMapViewModel> LoadAsync(WebMap webMap, ArcGISPortal portal, CancellationToken cancellationToken, object proxy, object credentials) =>
            cancellationToken.IsCancellationRequested ? Task.FromCanceled<WebMapViewModel>(cancellationToken) : Task.FromResult(new WebMapViewModel());
    }
}
