// Stand-in for the mapping runtime's portal client: a portal with no content answers every request.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.Client.Portal
{
    public enum ItemType
    {
        Unknown,
        [EnumMember(Value = "Web Map")] WebMap,
        [EnumMember(Value = "Web Map")] Web_Map = WebMap,
        [EnumMember(Value = "Web Mapping Application")] WebMappingApplication,
        [EnumMember(Value = "Web Mapping Application")] Web_Mapping_Application = WebMappingApplication,
        [EnumMember(Value = "Feature Service")] FeatureService,
        [EnumMember(Value = "Feature Service")] Feature_Service = FeatureService,
        [EnumMember(Value = "Geocoding Service")] GeocodingService,
        [EnumMember(Value = "Geocoding Service")] Geocoding_Service = GeocodingService,
        [EnumMember(Value = "Geometry Service")] GeometryService,
        [EnumMember(Value = "Geometry Service")] Geometry_Service = GeometryService,
        [EnumMember(Value = "Geoprocessing Service")] GeoprocessingService,
        [EnumMember(Value = "Geoprocessing Service")] Geoprocessing_Service = GeoprocessingService,
        [EnumMember(Value = "Network Analysis Service")] NetworkAnalysisService,
        [EnumMember(Value = "Network Analysis Service")] Network_Analysis_Service = NetworkAnalysisService,
        [EnumMember(Value = "Operation View")] OperationView,
        [EnumMember(Value = "Operation View")] Operation_View = OperationView,
        [EnumMember(Value = "Add In")] Add_inApplication,
        [EnumMember(Value = "Map Service")] MapService,
        [EnumMember(Value = "Image Service")] ImageService,
        [EnumMember(Value = "WMS")] WMSLayer,
        [EnumMember(Value = "WMS")] ArcGISServiceWms = WMSLayer,
        [EnumMember(Value = "Feature Collection")] Featurecollection,
        [EnumMember(Value = "Feature Collection")] FeatureLayerCollection = Featurecollection,
        [EnumMember(Value = "CSV Collection")] CSVCollection,
        [EnumMember(Value = "KML")] KML,
        [EnumMember(Value = "Map Area")] MapArea,
        [EnumMember(Value = "Vector Tile Service")] TileService,
        [EnumMember(Value = "Web Application Service")] WebApplicationService,
        [EnumMember(Value = "Dashboard")] WebOperationView,
        [EnumMember(Value = "Application")] Application,
        [EnumMember(Value = "Mobile Map Package")] Map,
    }

    public static class ItemTypeExtensions
    {
        public static string GetDescription(this ItemType type) =>
            (typeof(ItemType).GetField(type.ToString()).GetCustomAttributes(typeof(EnumMemberAttribute), false).FirstOrDefault() as EnumMemberAttribute)?.Value ?? type.ToString();
    }

    public enum QuerySortOrder { Ascending, Descending, asc = Ascending, Asc = Ascending, desc = Descending }
    public enum QuerySortField { Relevance, Title, Name, Created, Modified, ModificationDate, Date, Popularity, Rating, NumberOfComments, none = Relevance, title = Title, modified = Modified, numViews = Popularity, views = Popularity, avgRating = Rating, numComments = NumberOfComments }
    public enum PortalMode { Online, MultiTenant, PrivateArcGIS }
    public enum PortalAccess { Public, Org, Shared, Private, Anonymous, ReadOnly, SignIn }
    public enum PortalUnits { None, Metric, English }
    public enum UserRole { User, Publisher, Administrator, OrganizationPublisher = Publisher, OrganizationAdmin = Administrator }

    public class ArcGISPortalException : Exception
    {
        public ArcGISPortalException(string message) : base(message) { }
    }

    public class SearchParameters
    {
        public string QueryString { get; set; }
        public int StartIndex { get; set; } = 1;
        public int Limit { get; set; } = 10;
        public string SortField { get; set; }
        public QuerySortOrder SortOrder { get; set; }
    }

    public class SearchResultInfo<T>
    {
        public IEnumerable<T> Results { get; set; } = new List<T>();
        public int TotalCount { get; set; }
        public int NextStart { get; set; } = -1;
    }

    public class PortalTaskResult<T>
    {
        public T Result { get; set; }
        public bool Success { get; set; }
        public string ItemId { get; set; }
        public ArcGISPortalFolder Folder { get; set; }
    }

    public class PortalInitializeResult
    {
        public static PortalInitializeResult Default { get; } = new PortalInitializeResult();
        public PortalAccess Access { get; set; }
        public IdentityManager.Credential Credential { get; set; }
        public string HomeUrl { get; set; }
    }

    public class ShareResult
    {
        public IEnumerable<string> NotSharedWith { get; set; }
        public IEnumerable<string> NotUnsharedFrom { get; set; }
    }

    public class ItemProperties
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Summary { get; set; }
        public IEnumerable<string> Tags { get; set; }
        public string ThumbnailFilePath { get; set; }
    }

    public class HelperService { public string Url { get; set; } }

    public class GeocodeService : HelperService
    {
        public string Name { get; set; }
        public bool SupportsSuggest { get; set; }
    }

    public class HelperServices
    {
        public HelperService GeometryService { get; set; }
        public HelperService RouteService { get; set; }
        public HelperService ServiceAreaService { get; set; }
        public IEnumerable<GeocodeService> GeocodeServices { get; set; }
    }

    public class HelperServicesResult
    {
        public Dictionary<string, object> HelperServices { get; set; } = new Dictionary<string, object>();
    }

    static class EmptyPortal
    {
        public static void Answer<T>(Action<T, Exception> callback, T value) => callback?.Invoke(value, null);
        public static Task<T> Task<T>(T value) => System.Threading.Tasks.Task.FromResult(value);
    }

    public class ArcGISPortal
    {
        public string Url { get; set; }
        public string Token { get; set; }
        public string CurrentVersion { get; set; }
        public ArcGISPortalInfo ArcGISPortalInfo { get; set; }
        public ArcGISPortalUser CurrentUser { get; set; }

        public Task<PortalInitializeResult> InitializeTaskAsync(string url, string clientAppType)
        {
            Url = url;
            ArcGISPortalInfo = new ArcGISPortalInfo { ArcGISPortal = this, PortalHostname = Uri.TryCreate(url, UriKind.Absolute, out var u) ? u.Host : "" };
            return EmptyPortal.Task(new PortalInitializeResult { Access = PortalAccess.Anonymous });
        }
        public void SearchItemsAsync(SearchParameters parameters, Action<SearchResultInfo<ArcGISPortalItem>, Exception> callback) => EmptyPortal.Answer(callback, new SearchResultInfo<ArcGISPortalItem>());
        public void SearchGroupsAsync(SearchParameters parameters, Action<SearchResultInfo<ArcGISPortalGroup>, Exception> callback) => EmptyPortal.Answer(callback, new SearchResultInfo<ArcGISPortalGroup>());
        public Task<PortalTaskResult<ArcGISPortalItem>> GetPortalItemTaskAsync(string itemId) => EmptyPortal.Task(new PortalTaskResult<ArcGISPortalItem>());
        public Task<ArcGISPortalItem> GetArcGISPortalItemTaskAsync(string itemId) => EmptyPortal.Task<ArcGISPortalItem>(null);
        public Task<PortalTaskResult<ArcGISPortalUser>> GetPortalUserTaskAsync(string userName) => EmptyPortal.Task(new PortalTaskResult<ArcGISPortalUser>());
        public Task<PortalTaskResult<ArcGISPortalFolder>> CreateFolderTaskAsync(string folderName) => EmptyPortal.Task(new PortalTaskResult<ArcGISPortalFolder>());
        public Task<bool> DeleteItemTaskAsync(ArcGISPortalItem item) => EmptyPortal.Task(false);
        public Task<bool> DeleteFolderTaskAsync(string folderId) => EmptyPortal.Task(false);
        public Task<PortalTaskResult<ArcGISPortalItem>> AddItemTaskAsync(ItemType type, string folderId, string content, string title, string tags, string snippet, string description,
            Stream file, string fileName, MemoryStream thumbnail, string typeKeywords) => EmptyPortal.Task(new PortalTaskResult<ArcGISPortalItem>());
    }

    public class ArcGISPortalInfo
    {
        public ArcGISPortal ArcGISPortal { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string PortalName { get; set; }
        public string PortalHostname { get; set; }
        public PortalMode PortalMode { get; set; }
        public bool IsAllSSL { get; set; }
        public bool SupportsOAuth { get; set; }
        public PortalUnits Units { get; set; }
        public string UrlKey { get; set; }
        public string CustomBaseUrl { get; set; }
        public string BingKey { get; set; }
        public bool CanSharePublic { get; set; }
        public bool? CanShareBingPublic { get; set; }
        public string BasemapGalleryGroupQuery { get; set; }
        public WebMap.BaseMap DefaultBaseMap { get; set; }
        public HelperServices HelperServices { get; set; }
        public Task<HelperServicesResult> GetHelperServicesTaskAsync() => EmptyPortal.Task(new HelperServicesResult());
        public void SearchFeaturedItemsAsync(SearchParameters parameters, Action<SearchResultInfo<ArcGISPortalItem>, Exception> callback) => EmptyPortal.Answer(callback, new SearchResultInfo<ArcGISPortalItem>());
    }

    public class ArcGISPortalItem
    {
        public ArcGISPortalItem() { }
        public ArcGISPortalItem(ArcGISPortal portal) { ArcGISPortal = portal; }
        public ArcGISPortal ArcGISPortal { get; set; }
        public string Id { get; set; }
        public string Title { get; set; }
        public ItemType Type { get; set; }
        public string Url { get; set; }
        public string InfoUrl { get; set; }
        public string Owner { get; set; }
        public double AvgRating { get; set; }
        public string FolderId { get; set; }
        public ArcGISPortalUser User { get; set; }
        public PortalAccess Access { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime ModificationDate { get; set; }
        public string Description { get; set; }
        public string Summary { get; set; }
        public IEnumerable<string> Tags { get; set; } = new List<string>();
        public IEnumerable<string> TypeKeywords { get; set; } = new List<string>();
        public Stream Thumbnail { get; set; }
        public string ThumbnailFilePath { get; set; }
        public void InitializeAsync(string itemId, Action<ArcGISPortalItem, Exception> callback) => EmptyPortal.Answer<ArcGISPortalItem>(callback, null);
        public void GetItemDataAsync(string outputFormat, Action<Stream, Exception> callback) => EmptyPortal.Answer<Stream>(callback, null);
        public void GetCommentsAsync(Action<IEnumerable<ArcGISPortalComment>, Exception> callback) => EmptyPortal.Answer(callback, Enumerable.Empty<ArcGISPortalComment>());
        public void GetSharingInfoAsync(Action<ArcGISPortalSharingInfo, Exception> callback) => EmptyPortal.Answer(callback, new ArcGISPortalSharingInfo());
        public Task<bool> RemoveItemAsync() => EmptyPortal.Task(false);
        public Task<bool> RemoveCommentAsync(string commentId) => EmptyPortal.Task(false);
        public Task DeleteTaskAsync() => EmptyPortal.Task(false);
        public Task<ShareResult> ShareTaskAsync(IEnumerable<string> groupIds) => EmptyPortal.Task(new ShareResult { NotSharedWith = groupIds?.ToList() });
        public Task<ShareResult> UnshareTaskAsync(IEnumerable<string> groupIds) => EmptyPortal.Task(new ShareResult { NotUnsharedFrom = groupIds?.ToList() });
    }

    public class ArcGISPortalUser
    {
        public ArcGISPortal ArcGISPortal { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public UserRole? Role { get; set; }
        public PortalUnits Units { get; set; }
        public string Culture { get; set; }
        public IEnumerable<ArcGISPortalFolder> Folders { get; set; } = new List<ArcGISPortalFolder>();
        public void InitializeAsync(string userName, Action<ArcGISPortalUser, Exception> callback) => EmptyPortal.Answer<ArcGISPortalUser>(callback, null);
        public void GetItemsAsync(Action<IEnumerable<ArcGISPortalItem>, Exception> callback) => EmptyPortal.Answer(callback, Enumerable.Empty<ArcGISPortalItem>());
        public void GetFoldersAsync(Action<IEnumerable<ArcGISPortalFolder>, Exception> callback) => EmptyPortal.Answer(callback, Folders);
        public void GetGroupsAsync(Action<IEnumerable<ArcGISPortalGroup>, Exception> callback) => EmptyPortal.Answer(callback, Enumerable.Empty<ArcGISPortalGroup>());
        public void GetUserTagsAsync(Action<IEnumerable<ArcGISPortalUserTag>, Exception> callback) => EmptyPortal.Answer(callback, Enumerable.Empty<ArcGISPortalUserTag>());
        public Task<bool> UpdateItemFileTaskAsync(string folderId, string itemId, ItemProperties properties, string content, string fileName, string thumbnailFilePath, MemoryStream thumbnail) => EmptyPortal.Task(false);
        public Task<bool> UpdateItemContentTaskAsync(string itemId, string content, int width, int height, string extent, string typeKeywords, string tags, Stream thumbnail, string thumbnailFilePath, string text) => EmptyPortal.Task(false);
        public Task<bool> ShareItemTaskAsync(string itemId, bool everyone, bool organization, string[] groupIds) => EmptyPortal.Task(false);
        public Task<bool> ShareItemTaskAsync(string itemId, string groupId) => EmptyPortal.Task(false);
        public Task<bool> UnshareItemTaskAsync(string itemId, string[] groupIds) => EmptyPortal.Task(false);
        public Task<bool> UnshareItemTaskAsync(string itemId, string groupId) => EmptyPortal.Task(false);
    }

    public class ArcGISPortalFolder
    {
        public ArcGISPortalFolder() { }
        public ArcGISPortalFolder(ArcGISPortalUser user) { ArcGISPortalUser = user; }
        public ArcGISPortalUser ArcGISPortalUser { get; set; }
        public string Id { get; set; }
        public string Title { get; set; }
        public DateTime CreationDate { get; set; }
        public void InitializeAsync(string folderId, Action<ArcGISPortalFolder, Exception> callback) => EmptyPortal.Answer<ArcGISPortalFolder>(callback, null);
        public void GetItemsAsync(Action<IEnumerable<ArcGISPortalItem>, Exception> callback) => EmptyPortal.Answer(callback, Enumerable.Empty<ArcGISPortalItem>());
    }

    public class ArcGISPortalGroup
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Owner { get; set; }
        public bool IsViewOnly { get; set; }
    }

    public class ArcGISPortalComment { public string Id { get; set; } }
    public class ArcGISPortalSharingInfo { public IEnumerable<string> GroupIds { get; set; } = new List<string>(); }
    public class ArcGISPortalUserTag { public string Tag { get; set; } public int Count { get; set; } }
}

// A namespace, not a class: a using line for ESRI.ArcGIS.Client.Portal then leaves the parts' own Resources.Localization alone.
namespace ESRI.ArcGIS.Client.Portal.Resources
{
    public static class Current
    {
        public static System.Globalization.CultureInfo CurrentLocale { get; set; }
    }
}
