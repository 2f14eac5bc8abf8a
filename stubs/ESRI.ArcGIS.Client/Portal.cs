// Stand-in for the mapping runtime's portal client: each member sends its request to the portal's sharing REST url and reads
// the answer; an error answer is an error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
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

    static class PortalRest
    {
        public static async void Answer<T>(Task<T> task, Action<T, Exception> callback)
        {
            T result;
            try { result = await task.ConfigureAwait(false); }
            catch (Exception e) { callback?.Invoke(default(T), e); return; }
            callback?.Invoke(result, null);
        }

        public static async Task<IDictionary<string, object>> Get(ArcGISPortal portal, string path, IDictionary<string, string> parameters = null)
        {
            try { return await Rest.Json(portal.SharingUrl + "/" + path, parameters, false, null, CancellationToken.None).ConfigureAwait(false); }
            catch (ServerException e) { throw new ArcGISPortalException(e.Message); }
        }

        public static async Task<IDictionary<string, object>> Post(ArcGISPortal portal, string path, IDictionary<string, string> parameters)
        {
            try { return await Rest.Json(portal.SharingUrl + "/" + path, parameters, true, null, CancellationToken.None).ConfigureAwait(false); }
            catch (ServerException e) { throw new ArcGISPortalException(e.Message); }
        }

        public static bool Success(IDictionary<string, object> answer) => answer.Bool("success") ?? false;

        public static DateTime Date(IDictionary<string, object> d, string key) => Rest.Epoch.AddMilliseconds(d.Num(key)).ToLocalTime();

        public static T Enum<T>(string text, T otherwise) where T : struct => System.Enum.TryParse(text, true, out T value) ? value : otherwise;

        public static string UserPath(string userName, string folderId) => "content/users/" + Uri.EscapeDataString(userName ?? "") + (string.IsNullOrEmpty(folderId) ? "" : "/" + folderId);

        public static Dictionary<string, string> Search(SearchParameters parameters) => new Dictionary<string, string>
        {
            { "q", parameters.QueryString }, { "start", parameters.StartIndex.ToString(CultureInfo.InvariantCulture) }, { "num", parameters.Limit.ToString(CultureInfo.InvariantCulture) },
            { "sortField", parameters.SortField }, { "sortOrder", parameters.SortOrder == QuerySortOrder.Descending ? "desc" : "asc" },
        };

        public static SearchResultInfo<T> Results<T>(IDictionary<string, object> answer, Func<IDictionary<string, object>, T> read) => new SearchResultInfo<T>
        {
            Results = answer.List("results").Select(read).ToList(), TotalCount = (int)answer.Num("total"), NextStart = (int)answer.Num("nextStart"),
        };
    }

    public class ArcGISPortal
    {
        public string Url { get; set; }
        public string CurrentVersion { get; set; }
        public ArcGISPortalInfo ArcGISPortalInfo { get; set; }
        public ArcGISPortalUser CurrentUser { get; set; }
        internal string SharingUrl => Rest.RestRoot(Url);

        // Reads portals/self (the url itself when it names an organization's portal) with the token held for the portal.
        public async Task<PortalInitializeResult> InitializeTaskAsync(string url, string clientAppType)
        {
            Url = url;
            var self = await PortalRest.Get(this, url.IndexOf("/portals/", StringComparison.OrdinalIgnoreCase) >= 0 ? url.Substring(url.IndexOf("/portals/", StringComparison.OrdinalIgnoreCase) + 1) : "portals/self").ConfigureAwait(false);
            CurrentVersion = (await PortalRest.Get(this, "").ConfigureAwait(false)).Str("currentVersion");
            ArcGISPortalInfo = ArcGISPortalInfo.Read(this, self);
            var user = self.Obj("user");
            CurrentUser = user == null ? null : ArcGISPortalUser.Read(this, user);
            var credential = IdentityManager.Current.CredentialFor(SharingUrl);
            return new PortalInitializeResult { Access = CurrentUser != null ? PortalAccess.SignIn : PortalAccess.Anonymous, Credential = credential, HomeUrl = Rest.Root(url) + "/home/" };
        }
        public void SearchItemsAsync(SearchParameters parameters, Action<SearchResultInfo<ArcGISPortalItem>, Exception> callback) =>
            PortalRest.Answer(SearchItemsTaskAsync(PortalRest.Search(parameters)), callback);
        internal async Task<SearchResultInfo<ArcGISPortalItem>> SearchItemsTaskAsync(Dictionary<string, string> parameters) =>
            PortalRest.Results(await PortalRest.Get(this, "search", parameters).ConfigureAwait(false), d => ArcGISPortalItem.Read(this, d));
        public void SearchGroupsAsync(SearchParameters parameters, Action<SearchResultInfo<ArcGISPortalGroup>, Exception> callback) =>
            PortalRest.Answer(SearchGroupsTaskAsync(PortalRest.Search(parameters)), callback);
        internal async Task<SearchResultInfo<ArcGISPortalGroup>> SearchGroupsTaskAsync(Dictionary<string, string> parameters) =>
            PortalRest.Results(await PortalRest.Get(this, "community/groups", parameters).ConfigureAwait(false), ArcGISPortalGroup.Read);
        public async Task<PortalTaskResult<ArcGISPortalItem>> GetPortalItemTaskAsync(string itemId)
        {
            var item = await GetArcGISPortalItemTaskAsync(itemId).ConfigureAwait(false);
            return new PortalTaskResult<ArcGISPortalItem> { Result = item, Success = true, ItemId = item.Id };
        }
        public async Task<ArcGISPortalItem> GetArcGISPortalItemTaskAsync(string itemId) =>
            ArcGISPortalItem.Read(this, await PortalRest.Get(this, "content/items/" + itemId).ConfigureAwait(false));
        public async Task<PortalTaskResult<ArcGISPortalUser>> GetPortalUserTaskAsync(string userName)
        {
            var user = new ArcGISPortalUser { ArcGISPortal = this };
            await user.InitializeTaskAsync(userName).ConfigureAwait(false);
            return new PortalTaskResult<ArcGISPortalUser> { Result = user, Success = true };
        }
        public async Task<PortalTaskResult<ArcGISPortalFolder>> CreateFolderTaskAsync(string folderName)
        {
            var answer = await PortalRest.Post(this, PortalRest.UserPath(CurrentUser?.UserName, null) + "/createFolder", new Dictionary<string, string> { { "title", folderName } }).ConfigureAwait(false);
            var folder = answer.Obj("folder");
            return new PortalTaskResult<ArcGISPortalFolder> { Success = PortalRest.Success(answer), Folder = folder == null ? null : ArcGISPortalFolder.Read(CurrentUser, folder) };
        }
        public async Task<bool> DeleteItemTaskAsync(ArcGISPortalItem item) =>
            PortalRest.Success(await PortalRest.Post(this, PortalRest.UserPath(item.Owner, null) + "/items/" + item.Id + "/delete", null).ConfigureAwait(false));
        public async Task<bool> DeleteFolderTaskAsync(string folderId) =>
            PortalRest.Success(await PortalRest.Post(this, PortalRest.UserPath(CurrentUser?.UserName, folderId) + "/delete", null).ConfigureAwait(false));
        // The item's text goes as its content; a file or thumbnail stream is not uploaded.
        public async Task<PortalTaskResult<ArcGISPortalItem>> AddItemTaskAsync(ItemType type, string folderId, string content, string title, string tags, string snippet, string description,
            Stream file, string fileName, MemoryStream thumbnail, string typeKeywords)
        {
            var answer = await PortalRest.Post(this, PortalRest.UserPath(CurrentUser?.UserName, folderId) + "/addItem", new Dictionary<string, string>
            {
                { "type", ArcGISPortalItem.TypeName(type) }, { "title", title }, { "tags", tags }, { "snippet", snippet }, { "description", description }, { "text", content }, { "typeKeywords", typeKeywords },
            }).ConfigureAwait(false);
            return new PortalTaskResult<ArcGISPortalItem> { Success = PortalRest.Success(answer), ItemId = answer.Str("id") };
        }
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
        string FeaturedItemsGroupQuery { get; set; }

        internal static ArcGISPortalInfo Read(ArcGISPortal portal, IDictionary<string, object> self)
        {
            var helpers = self.Obj("helperServices");
            var basemap = self.Obj("defaultBasemap");
            return new ArcGISPortalInfo
            {
                ArcGISPortal = portal, Id = self.Str("id"), Name = self.Str("name"), PortalName = self.Str("portalName"),
                PortalHostname = self.Str("portalHostname") ?? new Uri(portal.Url).Host,
                PortalMode = self.Str("portalMode") == "multitenant" ? PortalMode.MultiTenant : self.Bool("isPortal") == true ? PortalMode.PrivateArcGIS : PortalMode.Online,
                IsAllSSL = self.Bool("allSSL") ?? false, SupportsOAuth = self.Bool("supportsOAuth") ?? false, Units = PortalRest.Enum(self.Str("units"), PortalUnits.None),
                UrlKey = self.Str("urlKey"), CustomBaseUrl = self.Str("customBaseUrl"), BingKey = self.Str("bingKey"),
                CanSharePublic = self.Bool("canSharePublic") ?? false, CanShareBingPublic = self.Bool("canShareBingPublic"),
                BasemapGalleryGroupQuery = self.Str("basemapGalleryGroupQuery"), FeaturedItemsGroupQuery = self.Str("featuredItemsGroupQuery"),
                DefaultBaseMap = basemap == null ? null : new WebMap.BaseMap { Title = basemap.Str("title"), Layers = basemap.List("baseMapLayers").Select(WebMap.WebMapLayer.Read).ToList() },
                HelperServices = helpers == null ? null : new HelperServices
                {
                    GeometryService = new HelperService { Url = helpers.Obj("geometry").Str("url") },
                    RouteService = new HelperService { Url = helpers.Obj("route").Str("url") },
                    ServiceAreaService = new HelperService { Url = helpers.Obj("serviceArea").Str("url") },
                    GeocodeServices = helpers.List("geocode").Select(g => new GeocodeService { Url = g.Str("url"), SupportsSuggest = g.Bool("suggest") ?? false }).ToList(),
                },
            };
        }

        public async Task<HelperServicesResult> GetHelperServicesTaskAsync() =>
            new HelperServicesResult { HelperServices = (await PortalRest.Get(ArcGISPortal, "portals/self").ConfigureAwait(false)).Obj("helperServices") as Dictionary<string, object> ?? new Dictionary<string, object>() };

        // Items of the portal's featured groups (found by its featured groups query) that match the search.
        public void SearchFeaturedItemsAsync(SearchParameters parameters, Action<SearchResultInfo<ArcGISPortalItem>, Exception> callback) =>
            PortalRest.Answer(SearchFeaturedItemsTaskAsync(parameters), callback);
        async Task<SearchResultInfo<ArcGISPortalItem>> SearchFeaturedItemsTaskAsync(SearchParameters parameters)
        {
            var search = PortalRest.Search(parameters);
            if (!string.IsNullOrEmpty(FeaturedItemsGroupQuery))
            {
                var groups = await ArcGISPortal.SearchGroupsTaskAsync(new Dictionary<string, string> { { "q", FeaturedItemsGroupQuery }, { "num", "100" } }).ConfigureAwait(false);
                var inGroups = "(" + string.Join(" OR ", groups.Results.Select(g => "group:" + g.Id).DefaultIfEmpty("group:none")) + ")";
                search["q"] = string.IsNullOrEmpty(parameters.QueryString) ? inGroups : "(" + parameters.QueryString + ") AND " + inGroups;
            }
            return await ArcGISPortal.SearchItemsTaskAsync(search).ConfigureAwait(false);
        }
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

        internal static string TypeName(ItemType type) =>
            (typeof(ItemType).GetField(type.ToString()).GetCustomAttributes(typeof(EnumMemberAttribute), false).FirstOrDefault() as EnumMemberAttribute)?.Value ?? type.ToString();

        static ItemType TypeOf(string name) =>
            typeof(ItemType).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                .Where(f => string.Equals((f.GetCustomAttributes(typeof(EnumMemberAttribute), false).FirstOrDefault() as EnumMemberAttribute)?.Value, name, StringComparison.OrdinalIgnoreCase))
                .Select(f => (ItemType)f.GetValue(null)).FirstOrDefault();

        internal static ArcGISPortalItem Read(ArcGISPortal portal, IDictionary<string, object> d) => new ArcGISPortalItem(portal)
        {
            Id = d.Str("id"), Title = d.Str("title"), Type = TypeOf(d.Str("type")), Url = d.Str("url"), Owner = d.Str("owner"), AvgRating = d.Num("avgRating"),
            FolderId = d.Str("ownerFolder"), Access = PortalRest.Enum(d.Str("access"), PortalAccess.Private), CreationDate = PortalRest.Date(d, "created"), ModificationDate = PortalRest.Date(d, "modified"),
            Description = d.Str("description"), Summary = d.Str("snippet"), Tags = d.Strings("tags"), TypeKeywords = d.Strings("typeKeywords"), ThumbnailFilePath = d.Str("thumbnail"),
            User = new ArcGISPortalUser { ArcGISPortal = portal, UserName = d.Str("owner") },
        };

        string OwnerItemPath => PortalRest.UserPath(Owner, null) + "/items/" + Id;

        public void InitializeAsync(string itemId, Action<ArcGISPortalItem, Exception> callback) => PortalRest.Answer(ArcGISPortal.GetArcGISPortalItemTaskAsync(itemId), callback);
        public void GetItemDataAsync(string outputFormat, Action<Stream, Exception> callback) => PortalRest.Answer(GetItemDataTaskAsync(outputFormat), callback);
        async Task<Stream> GetItemDataTaskAsync(string outputFormat)
        {
            var url = ArcGISPortal.SharingUrl + "/content/items/" + Id + "/data";
            try { return new MemoryStream(Rest.Data(await Rest.Bytes(url, outputFormat == null ? null : new Dictionary<string, string> { { "f", outputFormat } }, false, null, CancellationToken.None).ConfigureAwait(false), url)); }
            catch (ServerException e) { throw new ArcGISPortalException(e.Message); }
        }
        public void GetCommentsAsync(Action<IEnumerable<ArcGISPortalComment>, Exception> callback) => PortalRest.Answer(GetCommentsTaskAsync(), callback);
        async Task<IEnumerable<ArcGISPortalComment>> GetCommentsTaskAsync() =>
            (await PortalRest.Get(ArcGISPortal, "content/items/" + Id + "/comments").ConfigureAwait(false)).List("comments").Select(c => new ArcGISPortalComment { Id = c.Str("id") }).ToList();
        public void GetSharingInfoAsync(Action<ArcGISPortalSharingInfo, Exception> callback) => PortalRest.Answer(GetSharingInfoTaskAsync(), callback);
        async Task<ArcGISPortalSharingInfo> GetSharingInfoTaskAsync() =>
            new ArcGISPortalSharingInfo { GroupIds = (await PortalRest.Get(ArcGISPortal, OwnerItemPath).ConfigureAwait(false)).Obj("sharing").Strings("groups") };
        public async Task<bool> RemoveItemAsync() => PortalRest.Success(await PortalRest.Post(ArcGISPortal, OwnerItemPath + "/delete", null).ConfigureAwait(false));
        public async Task<bool> RemoveCommentAsync(string commentId) =>
            PortalRest.Success(await PortalRest.Post(ArcGISPortal, "content/items/" + Id + "/comments/" + commentId + "/delete", null).ConfigureAwait(false));
        public Task DeleteTaskAsync() => RemoveItemAsync();
        public async Task<ShareResult> ShareTaskAsync(IEnumerable<string> groupIds) => new ShareResult
        {
            NotSharedWith = (await PortalRest.Post(ArcGISPortal, OwnerItemPath + "/share", new Dictionary<string, string> { { "groups", string.Join(",", groupIds ?? new string[0]) } }).ConfigureAwait(false)).Strings("notSharedWith")
        };
        public async Task<ShareResult> UnshareTaskAsync(IEnumerable<string> groupIds) => new ShareResult
        {
            NotUnsharedFrom = (await PortalRest.Post(ArcGISPortal, OwnerItemPath + "/unshare", new Dictionary<string, string> { { "groups", string.Join(",", groupIds ?? new string[0]) } }).ConfigureAwait(false)).Strings("notUnsharedFrom")
        };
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

        static UserRole? RoleOf(string role) =>
            role == null ? (UserRole?)null : role.EndsWith("_admin") ? UserRole.Administrator : role.EndsWith("_publisher") ? UserRole.Publisher : role.EndsWith("_user") ? UserRole.User : (UserRole?)null;

        internal static ArcGISPortalUser Read(ArcGISPortal portal, IDictionary<string, object> d) => new ArcGISPortalUser { ArcGISPortal = portal }.Fill(d);

        ArcGISPortalUser Fill(IDictionary<string, object> d)
        {
            UserName = d.Str("username"); FullName = d.Str("fullName"); Role = RoleOf(d.Str("role")); Units = PortalRest.Enum(d.Str("units"), PortalUnits.None); Culture = d.Str("culture");
            return this;
        }

        string ItemPath(string itemId) => PortalRest.UserPath(UserName, null) + "/items/" + itemId;

        // The user's description and, from the user's content, the folders.
        internal async Task<ArcGISPortalUser> InitializeTaskAsync(string userName)
        {
            Fill(await PortalRest.Get(ArcGISPortal, "community/users/" + Uri.EscapeDataString(userName)).ConfigureAwait(false));
            Folders = (await PortalRest.Get(ArcGISPortal, PortalRest.UserPath(UserName, null)).ConfigureAwait(false)).List("folders").Select(f => ArcGISPortalFolder.Read(this, f)).ToList();
            return this;
        }
        public void InitializeAsync(string userName, Action<ArcGISPortalUser, Exception> callback) => PortalRest.Answer(InitializeTaskAsync(userName), callback);
        public void GetItemsAsync(Action<IEnumerable<ArcGISPortalItem>, Exception> callback) => PortalRest.Answer(GetItemsTaskAsync(), callback);
        async Task<IEnumerable<ArcGISPortalItem>> GetItemsTaskAsync() =>
            (await PortalRest.Get(ArcGISPortal, PortalRest.UserPath(UserName, null)).ConfigureAwait(false)).List("items").Select(i => ArcGISPortalItem.Read(ArcGISPortal, i)).ToList();
        public void GetFoldersAsync(Action<IEnumerable<ArcGISPortalFolder>, Exception> callback) => PortalRest.Answer(GetFoldersTaskAsync(), callback);
        async Task<IEnumerable<ArcGISPortalFolder>> GetFoldersTaskAsync() =>
            Folders = (await PortalRest.Get(ArcGISPortal, PortalRest.UserPath(UserName, null)).ConfigureAwait(false)).List("folders").Select(f => ArcGISPortalFolder.Read(this, f)).ToList();
        public void GetGroupsAsync(Action<IEnumerable<ArcGISPortalGroup>, Exception> callback) => PortalRest.Answer(GetGroupsTaskAsync(), callback);
        async Task<IEnumerable<ArcGISPortalGroup>> GetGroupsTaskAsync() =>
            (await PortalRest.Get(ArcGISPortal, "community/users/" + Uri.EscapeDataString(UserName)).ConfigureAwait(false)).List("groups").Select(ArcGISPortalGroup.Read).ToList();
        public void GetUserTagsAsync(Action<IEnumerable<ArcGISPortalUserTag>, Exception> callback) => PortalRest.Answer(GetUserTagsTaskAsync(), callback);
        async Task<IEnumerable<ArcGISPortalUserTag>> GetUserTagsTaskAsync() =>
            (await PortalRest.Get(ArcGISPortal, "community/users/" + Uri.EscapeDataString(UserName) + "/tags").ConfigureAwait(false)).List("tags").Select(t => new ArcGISPortalUserTag { Tag = t.Str("tag") }).ToList();
        // The new text and properties go to the item's update; a thumbnail stream is not uploaded.
        public async Task<bool> UpdateItemFileTaskAsync(string folderId, string itemId, ItemProperties properties, string content, string fileName, string thumbnailFilePath, MemoryStream thumbnail) =>
            PortalRest.Success(await PortalRest.Post(ArcGISPortal, PortalRest.UserPath(UserName, folderId) + "/items/" + itemId + "/update", new Dictionary<string, string>
            {
                { "title", properties?.Title }, { "description", properties?.Description }, { "snippet", properties?.Summary }, { "tags", properties?.Tags == null ? null : string.Join(",", properties.Tags) }, { "text", content },
            }).ConfigureAwait(false));
        public async Task<bool> UpdateItemContentTaskAsync(string itemId, string content, int width, int height, string extent, string typeKeywords, string tags, Stream thumbnail, string thumbnailFilePath, string text) =>
            PortalRest.Success(await PortalRest.Post(ArcGISPortal, ItemPath(itemId) + "/update", new Dictionary<string, string>
            {
                { "text", content }, { "extent", extent }, { "typeKeywords", typeKeywords }, { "tags", tags },
            }).ConfigureAwait(false));
        public async Task<bool> ShareItemTaskAsync(string itemId, bool everyone, bool organization, string[] groupIds) =>
            !(await PortalRest.Post(ArcGISPortal, ItemPath(itemId) + "/share", new Dictionary<string, string>
            {
                { "everyone", everyone ? "true" : "false" }, { "org", organization ? "true" : "false" }, { "groups", string.Join(",", groupIds ?? new string[0]) },
            }).ConfigureAwait(false)).Strings("notSharedWith").Any();
        public Task<bool> ShareItemTaskAsync(string itemId, string groupId) => ShareItemTaskAsync(itemId, false, false, new[] { groupId });
        public async Task<bool> UnshareItemTaskAsync(string itemId, string[] groupIds) =>
            !(await PortalRest.Post(ArcGISPortal, ItemPath(itemId) + "/unshare", new Dictionary<string, string> { { "groups", string.Join(",", groupIds ?? new string[0]) } }).ConfigureAwait(false)).Strings("notUnsharedFrom").Any();
        public Task<bool> UnshareItemTaskAsync(string itemId, string groupId) => UnshareItemTaskAsync(itemId, new[] { groupId });
    }

    public class ArcGISPortalFolder
    {
        public ArcGISPortalFolder() { }
        public ArcGISPortalFolder(ArcGISPortalUser user) { ArcGISPortalUser = user; }
        public ArcGISPortalUser ArcGISPortalUser { get; set; }
        public string Id { get; set; }
        public string Title { get; set; }
        public DateTime CreationDate { get; set; }

        internal static ArcGISPortalFolder Read(ArcGISPortalUser user, IDictionary<string, object> d) =>
            new ArcGISPortalFolder(user) { Id = d.Str("id"), Title = d.Str("title"), CreationDate = PortalRest.Date(d, "created") };

        Task<IDictionary<string, object>> Content(string folderId) => PortalRest.Get(ArcGISPortalUser.ArcGISPortal, PortalRest.UserPath(ArcGISPortalUser.UserName, folderId));

        public void InitializeAsync(string folderId, Action<ArcGISPortalFolder, Exception> callback) => PortalRest.Answer(InitializeTaskAsync(folderId), callback);
        async Task<ArcGISPortalFolder> InitializeTaskAsync(string folderId)
        {
            var folder = (await Content(folderId).ConfigureAwait(false)).Obj("currentFolder");
            if (folder == null)
                throw new ArcGISPortalException("No folder " + folderId);
            Id = folder.Str("id"); Title = folder.Str("title"); CreationDate = PortalRest.Date(folder, "created");
            return this;
        }
        public void GetItemsAsync(Action<IEnumerable<ArcGISPortalItem>, Exception> callback) => PortalRest.Answer(GetItemsTaskAsync(), callback);
        async Task<IEnumerable<ArcGISPortalItem>> GetItemsTaskAsync() =>
            (await Content(Id).ConfigureAwait(false)).List("items").Select(i => ArcGISPortalItem.Read(ArcGISPortalUser.ArcGISPortal, i)).ToList();
    }

    public class ArcGISPortalGroup
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Owner { get; set; }
        public bool IsViewOnly { get; set; }
        internal static ArcGISPortalGroup Read(IDictionary<string, object> d) => new ArcGISPortalGroup { Id = d.Str("id"), Title = d.Str("title"), Owner = d.Str("owner"), IsViewOnly = d.Bool("isViewOnly") ?? false };
    }

    /// <summary>
    /// This stub's comment carries only Id, and GetCommentsAsync fills nothing else, unlike the
    /// runtime's comment class, which also gives the comment's text, owner and creation date.
    /// </summary>
    public class ArcGISPortalComment { public string Id { get; set; } }
    public class ArcGISPortalSharingInfo { public IEnumerable<string> GroupIds { get; set; } = new List<string>(); }
    public class ArcGISPortalUserTag { public string Tag { get; set; } }
}

// A namespace, not a class: a using line for ESRI.ArcGIS.Client.Portal then leaves the parts' own Resources.Localization alone.
namespace ESRI.ArcGIS.Client.Portal.Resources
{
    public static class Current
    {
        public static System.Globalization.CultureInfo CurrentLocale { get; set; }
    }
}
