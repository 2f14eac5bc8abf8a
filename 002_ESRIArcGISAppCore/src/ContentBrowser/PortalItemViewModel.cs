/*
 * Wraps a portal item for the content browser. Read-only properties pass straight through to the
 * item. The editable fields are copied from it by ReadItem at construction and on Refresh, and
 * their setters raise change notifications through SetProperty. Data, Comments and Folder stay
 * unset until their own async loaders run. Update and UpdateContent write back through Portal.
 * Clone gives a separate copy to edit, with a local thumbnail file. GetPopupInfo parses Data as
 * JSON to find one layer's popup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.ContentBrowser
{
    // A portal item as the content browser shows and edits it: Title, Snippet, Description, Tags
    // and Thumbnail hold edits until Update sends them.
    public class PortalItemViewModel : ViewModel
    {
        /// <summary>
        /// Pending edits. ReadItem overwrites them directly, without notifications, when the item
        /// is read.
        /// </summary>
        private string _title;
        private string _snippet;
        private string _description;
        private IEnumerable<string> _tags;
        private Uri _thumbnail;

        public PortalItemViewModel(ArcGISPortalItem item)
        {
            Item = item;
            ReadItem();
        }

        public ArcGISPortalItem Item { get; private set; }

        public string Id { get { return Item.Id; } }
        public string Owner { get { return Item.Owner; } }
        public double AvgRating { get { return Item.AvgRating; } }
        public PortalAccess Access { get { return Item.Access; } }
        public string Url { get { return Item.Url; } }
        public ItemType Type { get { return Item.Type; } }
        public DateTime ModificationDate { get { return Item.ModificationDate; } }
        /// <summary>
        /// Null keywords become an empty sequence, so IsSupportedLayout and Update's join never
        /// meet null.
        /// </summary>
        public IEnumerable<string> TypeKeywords { get { return Item.TypeKeywords ?? Enumerable.Empty<string>(); } }

        // Web operation views of the newer kind ("V2") can't be opened here.
        public bool IsSupportedLayout
        {
            // The match is exact and case-sensitive. A WebOperationView whose keywords include
            // "V2" gives false, and any other type gives true.
            get { return !(Type == ItemType.WebOperationView && TypeKeywords.Contains("V2")); }
        }

        public string Title { get { return _title; } set { SetProperty(ref _title, value); } }
        public string Snippet { get { return _snippet; } set { SetProperty(ref _snippet, value); } }
        public string Description { get { return _description; } set { SetProperty(ref _description, value); } }
        public Uri Thumbnail { get { return _thumbnail; } set { SetProperty(ref _thumbnail, value); } }

        public IEnumerable<string> Tags
        {
            get { return _tags; }
            set
            {
                // TagList is derived from _tags, so its change is announced only when SetProperty
                // reports that Tags really changed.
                if (SetProperty(ref _tags, value))
                    NotifyPropertyChanged(() => TagList);
            }
        }

        /// <summary>
        /// E.g. tags "roads" and "water" give "roads,water"; no tags give null.
        /// </summary>
        public string TagList { get { return _tags == null ? null : string.Join(",", _tags); } }

        public string Data { get; private set; }
        public ArcGISPortalComment[] Comments { get; private set; }
        public ArcGISPortalFolder Folder { get; private set; }

        /// <summary>
        /// Returns null when the portal has no such item. Otherwise Data is loaded before return,
        /// while Comments and Folder are not.
        /// </summary>
        public static async Task<PortalItemViewModel> GetItemAndData(string id)
        {
            var item = await Portal.GetItem(id);
            if (item == null)
                return null;
            var viewModel = new PortalItemViewModel(item);
            await viewModel.GetData();
            return viewModel;
        }

        public async Task GetData()
        {
            var stream = await Item.GetDataAsync();
            // With no stream, Data keeps its previous value, which is null if it was never loaded.
            if (stream == null)
                return;
            using (var reader = new StreamReader(stream))
                Data = reader.ReadToEnd();
        }

        public async Task GetComments()
        {
            var comments = await Item.GetCommentsAsync();
            // A null result leaves Comments null rather than empty.
            Comments = comments == null ? null : comments.ToArray();
        }

        public async Task GetFolder()
        {
            Folder = await Portal.GetItemFolder(Item);
        }

        // Reads the item again from the portal; false when it can't be had.
        public async Task<bool> Refresh()
        {
            // On failure, Item and all pending edits stay as they were. On success, pending edits
            // are replaced by the portal's values.
            var item = await Portal.GetItem(Id);
            if (item == null)
                return false;
            Item = item;
            ReadItem();
            // ReadItem bypasses the setters, so this call is the only change notification after a
            // refresh.
            NotifyPropertyChanged();
            return true;
        }

        // A copy to hold edits; its thumbnail is a local file, so Update can send it again.
        public async Task<PortalItemViewModel> Clone()
        {
            // The clone's edit fields come from ReadItem on the same Item, not from this
            // instance's pending edits. Data, Folder and Comments are shared references.
            var clone = new PortalItemViewModel(Item) { Data = Data, Folder = Folder, Comments = Comments };
            // A file thumbnail, or none, is kept as is. A remote one is downloaded under a random
            // name in the Internet cache folder, and a failed download faults the returned task.
            if (Thumbnail != null && !Thumbnail.IsFile)
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), Path.GetRandomFileName());
                using (var client = new WebClient())
                    await client.DownloadFileTaskAsync(Thumbnail, path);
                clone.Thumbnail = new Uri(path);
            }
            return clone;
        }

        // Sends the edited details and the thumbnail; the item's data is sent back unchanged.
        public async Task<bool> Update(Stream thumbnail)
        {
            // UpdateItem sends Data along, so it is loaded first. If GetData finds no stream, null
            // is sent.
            if (Data == null)
                await GetData();
            // The thumbnail sent is the stream argument, not the Thumbnail property. Keywords are
            // joined, e.g. "Web Map" and "Online Map" become "Web Map,Online Map".
            return await Portal.UpdateItem(Item, Folder, Data, Title, TagList, Snippet, Description, thumbnail, string.Join(",", TypeKeywords));
        }

        public Task<bool> UpdateSharingTaskAsync(bool everyone, bool organization, string[] groupIds)
        {
            return Item.ShareItemTaskAsync(everyone, organization, groupIds);
        }

        public async Task<bool> UpdateContent(string content, Envelope extent = null, Stream thumbnail = null)
        {
            var saved = await Portal.SaveItemDetailsTask(Item, content, extent, thumbnail);
            // Data changes only when the portal reports the save as done, so a failed save keeps
            // the old Data.
            if (saved)
                Data = content;
            return saved;
        }

        // The popup of one layer of a feature service item, from the item's data.
        public PopupInfo GetPopupInfo(int layerId)
        {
            if (string.IsNullOrEmpty(Data))
                return null;
            var serializer = new JavaScriptSerializer();
            var data = serializer.DeserializeObject(Data) as Dictionary<string, object>;
            object layers;
            // Data must be a JSON object with a "layers" array; anything else gives null.
            if (data == null || !data.TryGetValue("layers", out layers) || !(layers is object[]))
                return null;
            // Takes the first layer whose "id" converts to layerId, skipping layers without one.
            // E.g. layers with ids 0 and 3 and layerId 3 give the second layer. That layer is
            // serialized again because WebMapLayer.FromJson takes JSON text.
            var layer = ((object[])layers).OfType<Dictionary<string, object>>()
                .FirstOrDefault(l => l.ContainsKey("id") && Convert.ToInt32(l["id"]) == layerId);
            return layer == null ? null : WebMapLayer.FromJson(serializer.Serialize(layer)).PopUpInfo;
        }

        private void ReadItem()
        {
            _title = Item.Title;
            _snippet = Item.Summary;
            _description = Item.Description;
            _tags = Item.Tags == null ? null : Item.Tags.ToArray();
            // The parts are concatenated with no separator added after SharingUrl. For item id abc
            // and thumbnail file thumb.png, the address ends in content/items/abc/info/thumb.png.
            _thumbnail = string.IsNullOrEmpty(Item.ThumbnailFilePath) || Portal.SharingUrl == null
                ? null
                : new Uri(Portal.SharingUrl + "content/items/" + Item.Id + "/info/" + Item.ThumbnailFilePath);
        }
    }
}
