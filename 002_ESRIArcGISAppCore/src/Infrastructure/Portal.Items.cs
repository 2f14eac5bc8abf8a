using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Bing;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Infrastructure
{
    /// <summary>
    /// Provides helper methods that represent common operations that can be performed
    /// on ArcGIS portals such as getting content, groups, and users and creating
    /// new items, groups and users.
    /// </summary>
    /// <remarks>
    /// <para>The default <see cref="Portal.Instance">Portal instance</see> provides
    ///  the following functionality:</para>
    /// <ul>
    /// <li>Anonymous access to publicly shared portal items.</li>
    /// <li>Geocoding of Locations.</li>
    /// <li>The ability to open and sign in to an account supplied credentials.</li>
    /// </ul>
    /// <para>Once signed into an account, the <see cref="Portal.Instance">Portal Instance</see>
    ///  provides the additional functionality:</para>
    /// <ul>
    /// <li>Authorized access to a signed in user's account defined content, groups and users.</li>
    /// <li>The ability to create new items and groups.</li>
    /// </ul>
    /// </remarks>
    /// <example>
    /// <para>
    /// To open and maintain the default <see cref="Portal.Instance">Portal Instance</see>,
    /// use the open and close methods, as in the following example:
    /// </para>
    /// <para>
    /// The following call opens the underlying portal that is maintained by the
    /// <see cref="Portal.Instance">Portal Instance</see> and provides anonymous and
    /// <see cref="Portal.IsSignedIn">authorized</see> content:
    /// </para>
    /// <code source="samples/cs/Infrastructure/SampleCode.cs" outlining="false" region="Open Portal"/>
    /// <para>
    /// To close the opened portal instance, use the <see cref="Portal.Close()">close</see> method:
    /// </para>
    /// <code source="samples/cs/Infrastructure/SampleCode.cs" outlining="false" region="Close Portal"/>
    /// </example>
    public static partial class Portal
    {
        /// <summary>
        /// Creates the specified item. (Signed in users only. Throws exception if not signed in.)
        /// </summary>
        /// <param name="content">The content. Only applicable to item types that support direct storage of content (e.g. ArcGISWebMap, LocationToolbox, CodeAttachment, ...).</param>
        /// <param name="title">The title.</param>
        /// <param name="keywords">The keywords.</param>
        /// <param name="summary">The summary or snippet</param>
        /// <param name="description">The description.</param>
        /// <param name="thumbnail">A stream providing thumbnail image content unique to the item (using a 200x150 aspect ratio).</param>
        /// <returns>
        /// The created item or null if the item could not be created.
        /// </returns>
        public static async Task<ArcGISPortalItem> CreateItem(string content, string title, string keywords, string summary, string description, Stream thumbnail, string typeKeywords)
        {
            return await CreateItem(null, content, title, keywords, summary, description, thumbnail, typeKeywords);
        }

        /// <summary>
        /// Creates the specified item. (Signed in users only. Throws exception if not signed in.)
        /// </summary>
        /// <param name="folderId">The identifier for a target user folder to create the item in. Optional. If this parameter is not specified, the target is the root folder.</param>
        /// <param name="content">The content. Only applicable to item types that support direct storage of content (e.g. ArcGISWebMap, LocationToolbox, CodeAttachment, ...).</param>
        /// <param name="title">The title.</param>
        /// <param name="keywords">The keywords.</param>
        /// <param name="summary">The summary or snippet</param>
        /// <param name="description">The description.</param>
        /// <param name="thumbnail">A stream providing thumbnail image content unique to the item (using a 200x150 aspect ratio).</param>
        /// <returns>
        /// The created item or null if the item could not be created.
        /// </returns>
        public static async Task<ArcGISPortalItem> CreateItem(string folderId, string content, string title, string keywords, string summary, string description, Stream thumbnail, string typeKeywords)
        {
            List<HttpContentItem> content_items = new List<HttpContentItem>();
            content_items.Add(new HttpContentItem() { Name = "title", Value = title });
            content_items.Add(new HttpContentItem() { Name = "tags", Value = keywords });
            content_items.Add(new HttpContentItem() { Name = "snippet", Value = summary });
            content_items.Add(new HttpContentItem() { Name = "description", Value = description });
            content_items.Add(new HttpContentItem() { Name = "text", Value = content });
            // The item type is fixed to CSVCollection here regardless of the content passed in;
            // use the ItemType overload to create any other type.
            content_items.Add(new HttpContentItem() { Name = "type", Value = GetItemTypeAsText(ItemType.CSVCollection) });
            content_items.Add(new HttpContentItem() { Name = "typeKeywords", Value = typeKeywords });
            if (thumbnail != null)
            {
                content_items.Add(new HttpContentItem() { Name = "thumbnail", Type = "image/x-png", Filename = "thumbnail.png", Value = thumbnail });
            }

            // A null folderId posts to the user's root; an empty string yields
            // "content/users/name/addItem", also the root, while any other value is inserted
            // unescaped as a path segment.
            string folder = folderId != null ? "/" + folderId : "";

            // CurrentUser is dereferenced without a check, so calling this while signed out throws
            // here rather than returning null.
            string url = Portal.SharingUrl + "content/users/" + Portal.Instance.CurrentUser.UserName + folder + "/addItem?f=json";
            if (Portal.CurrentToken != null)
            {
                // The query already starts with "?f=json", so the token is appended with "&".
                url = url + "&token=" + Portal.CurrentToken;
            }

            Stream s = null;
            try
            {
                s = await WebUtil.MultiPartPostAsync(url, content_items, Portal.CurrentClientCertificate, Portal.CurrentNetworkCredentials);
            }
            catch (Exception)
            {
                // Network and HTTP failures are swallowed so callers only see null; the exception
                // detail is lost.
                return null;
            }
            // Any failure to parse, or a reply without an id (such as an error object), is
            // reported as null rather than thrown.
            PortalItem newItem = WebUtil.ReadObject<PortalItem>(s);
            if (newItem == null || newItem.Id == null)
                return null;

            // The addItem response only carries the new id, so the item is fetched again to return
            // a fully populated ArcGISPortalItem; GetItem's result, possibly null, is returned as
            // is.
            return await GetItem(newItem.Id);
        }

        /// <summary>
        /// Creates an item of the specified type. (Signed in users only. Throws exception if not signed in.)
        /// </summary>
        /// <param name="itemType">The type of the item to create.</param>
        /// <param name="folderId">The identifier for a target user folder to create the item in. Optional. If this parameter is not specified, the target is the root folder.</param>
        /// <param name="title">The title.</param>
        /// <param name="keywords">The keywords.</param>
        /// <param name="summary">The summary or snippet</param>
        /// <param name="description">The description.</param>
        /// <param name="thumbnail">A stream providing thumbnail image content unique to the item (using a 200x150 aspect ratio).</param>
        /// <param name="typeKeywords">The type keywords.</param>
        /// <returns>
        /// The created item or null if the item could not be created.
        /// </returns>
        public static async Task<ArcGISPortalItem> CreateItem(ItemType itemType, string folderId, string title, string keywords, string summary, string description, Stream thumbnail, string typeKeywords)
        {
            List<HttpContentItem> content_items = new List<HttpContentItem>();
            content_items.Add(new HttpContentItem() { Name = "title", Value = title });
            content_items.Add(new HttpContentItem() { Name = "tags", Value = keywords });
            content_items.Add(new HttpContentItem() { Name = "snippet", Value = summary });
            content_items.Add(new HttpContentItem() { Name = "description", Value = description });
            content_items.Add(new HttpContentItem() { Name = "type", Value = GetItemTypeAsText(itemType) });
            content_items.Add(new HttpContentItem() { Name = "typeKeywords", Value = typeKeywords });
            if (thumbnail != null)
            {
                content_items.Add(new HttpContentItem() { Name = "thumbnail", Type = "image/x-png", Filename = "thumbnail.png", Value = thumbnail });
            }

            string folder = folderId != null ? "/" + folderId : "";

            string url = Portal.SharingUrl + "content/users/" + Portal.Instance.CurrentUser.UserName + folder + "/addItem?f=json";
            if (Portal.CurrentToken != null)
            {
                url = url + "&token=" + Portal.CurrentToken;
            }

            Stream response = null;
            try
            {
                response = await WebUtil.MultiPartPostAsync(url, content_items, Portal.CurrentClientCertificate, Portal.CurrentNetworkCredentials);
            }
            catch (Exception)
            {
                return null;
            }
            PortalItem created = WebUtil.ReadObject<PortalItem>(response);
            if (created == null || created.Id == null)
                return null;

            return await GetItem(created.Id);
        }

        /// <summary>
        /// Updates the item in the specified folder.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="folderId">The folder id.</param>
        /// <param name="newContent">The new content.</param>
        /// <param name="title">The title.</param>
        /// <param name="keywords">The keywords.</param>
        /// <param name="summary">The summary.</param>
        /// <param name="description">The description.</param>
        public static async Task<bool> UpdateItem(ArcGISPortalItem item, ArcGISPortalFolder folder, string newContent, string title, string keywords, string summary, string description, string typeKeywords)
        {
            // Delegates with a null thumbnail, so the existing thumbnail is left unchanged.
            return await UpdateItem(item, folder, newContent, title, keywords, summary, description, null, typeKeywords);
        }

        /// <summary>
        /// Updates the item in the specified folder.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="folderId">The folder id.</param>
        /// <param name="newContent">The new content.</param>
        /// <param name="title">The title.</param>
        /// <param name="keywords">The keywords.</param>
        /// <param name="summary">The summary.</param>
        /// <param name="description">The description.</param>
        /// <param name="thumbnail">Stream providing the thumbnail image for this item (png format, 200x150 size).</param>
        public static async Task<bool> UpdateItem(ArcGISPortalItem item, ArcGISPortalFolder folder, string newContent, string title, string keywords, string summary, string description, Stream thumbnail, string typeKeywords)
        {
            List<HttpContentItem> content_items = new List<HttpContentItem>();
            content_items.Add(new HttpContentItem() { Name = "title", Value = title });
            content_items.Add(new HttpContentItem() { Name = "tags", Value = keywords });
            content_items.Add(new HttpContentItem() { Name = "snippet", Value = summary });
            content_items.Add(new HttpContentItem() { Name = "description", Value = description });
            //Added to allow updating of the content/data of an item as well
            content_items.Add(new HttpContentItem() { Name = "text", Value = newContent });


            // If you want to update the thumbnail image, you must specify the "thumbnail" parameter and provide a png (recommended format)

            string url = Portal.SharingUrl + "content/users/" + Portal.Instance.CurrentUser.UserName + "/items/" + item.Id + "/update";
            if (thumbnail != null)
            {
                // This part has no Type set, unlike the image/x-png part used when creating items.
                content_items.Add(new HttpContentItem() { Name = "thumbnail", Filename = "thumbnail.png", Value = thumbnail });
            }

            if (Portal.CurrentToken != null)
            {
                // Unlike addItem, the update URL has no query string yet, so f=json is added only
                // together with the token; without a token the request is sent with no f=json and
                // the reply may not parse as JSON, which makes the method return false.
                url = url + "?f=json&token=" + Portal.CurrentToken;
            }

            Stream s = null;
            try
            {
                s = await WebUtil.MultiPartPostAsync(url, content_items, Portal.CurrentClientCertificate, Portal.CurrentNetworkCredentials);
            }
            catch (Exception)
            {
                return false;
            }
            PortalItem newItem = WebUtil.ReadObject<PortalItem>(s);
            // Success is judged only by the reply containing an id; the reply's content is
            // otherwise ignored.
            if (newItem == null || newItem.Id == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public static async Task<bool> DeleteItemWithoutFolder(ArcGISPortalItem item)
        {
            try
            {
                // Delegates to the item's own delete call, which needs no folder; any exception,
                // including one from a null item, becomes false.
                await item.DeleteTaskAsync();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the root folder, a named folder, or null when the item is in none of the current
        /// user's folders. Root items are searched first, then each folder in turn, costing one
        /// request per folder in the worst case.
        /// </summary>
        public static async Task<ArcGISPortalFolder> GetItemFolder(ArcGISPortalItem item)
        {
            var items = await GetItemsAsync(Portal.Instance.CurrentUser);
            if (items != null)
            {
                foreach (var i in items)
                {
                    // Items are matched by id only, so the passed item need not be the same
                    // instance as the listed one.
                    if (i.Id == item.Id)
                    {
                        //item is in root, return a folder for the user's root
                        return new ArcGISPortalFolder(Portal.Instance.CurrentUser);
                    }
                }
            }

            //check each folder
            var folders = await GetFoldersAsync(Portal.Instance.CurrentUser);
            if (folders != null)
            {
                foreach (var f in folders)
                {
                    // A folder whose listing returns null is skipped rather than ending the
                    // search.
                    var folderItems = await GetItemsAsync(f);
                    if (folderItems != null)
                    {
                        foreach (var fi in folderItems)
                        {
                            if (fi.Id == item.Id)
                            {
                                return f;
                            }
                        }
                    }
                }                
            }

            // Also reached when the folder list itself could not be loaded.
            return null;
        }
    }
}
