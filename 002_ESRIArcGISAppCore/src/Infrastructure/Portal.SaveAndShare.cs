/*
 * Sends item updates and sharing changes to the portal's sharing REST endpoint. Each method builds
 * a list of HttpContentItem form fields and a URL made from Portal.SharingUrl, the item id and,
 * for the signed-in owner, the user name plus the folder path from GetFolderTaskAsync and
 * GetFolderUrl. CurrentToken is appended as a query parameter when set. The request goes through
 * WebUtil.MultiPartPostAsync with the current client certificate and network credentials, and
 * WebUtil.ReadObject turns the response into a result object that decides the returned boolean.
 * Every method reads Portal.Instance.CurrentUser.UserName, so a signed-in user is expected before
 * calling.
 */
namespace ESRI.ArcGIS.AppCore.Infrastructure
{
    using ESRI.ArcGIS.AppCore.Infrastructure.Common;
    using ESRI.ArcGIS.Client.Bing;
    using ESRI.ArcGIS.Client.Geometry;
    using ESRI.ArcGIS.Client.Portal;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Json;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;
    using System.Windows;

    public static partial class Portal
    {
        #region Public APIs

        #region Items

        #region Save item

        /// <summary>
        /// Saves details of the specified item to the ArcGIS Online server.
        /// </summary>
        /// <param name="item">The portal item from which the details will be modified.</param>
        /// <param name="newContent">The new content of the item.</param>
        /// <returns>
        /// True if the item is saved successfully; false otherwise.
        /// </returns>
        public static async Task<bool> SaveItemDetailsTask(ArcGISPortalItem item, string newContent)
        {
            // The folder is resolved first because the update URL is nested under it; a null
            // folder ends in false and no request is sent.
            ArcGISPortalFolder folder = await GetFolderTaskAsync(item).ConfigureAwait(false);
            if (folder != null)
            {

                // "text" carries the replacement content and "f" set to "json" asks for a JSON
                // response, which ReadObject parses below.
                List<HttpContentItem> items = new List<HttpContentItem>()
                                               {
                                                   new HttpContentItem() { Name = "text", Value = newContent },
                                                   new HttpContentItem() { Name = "f", Value = "json" }
                                               };

                // The url field is only posted when the item has a non-empty one, so no blank url
                // value is sent.
                if (!string.IsNullOrEmpty(item.Url))
                {
                    items.Add(new HttpContentItem() { Name = "url", Value = item.Url });
                }

                // The type field is added only when GetItemTypeAsText yields non-empty text for
                // the item's type.
                string typeText = GetItemTypeAsText(item.Type);
                if (!string.IsNullOrEmpty(typeText))
                {
                    items.Add(new HttpContentItem() { Name = "type", Value = typeText });
                }

                string folderUrl = GetFolderUrl(folder);
                // For user "u1", item "abc" and folder segment "/f1", the path becomes SharingUrl
                // + "content/users/u1/f1/items/abc/update?f=json"; the token is joined with "&"
                // because the query already starts with "?f=json".
                string url = Portal.SharingUrl + "content/users/" + Portal.Instance.CurrentUser.UserName + folderUrl + "/items/" + item.Id + "/update?f=json";

                if (CurrentToken != null)
                {
                    url += "&token=" + CurrentToken;
                }

                // Any exception from the post or the parsing is swallowed and reported as false,
                // so callers only see success or failure; a null result would throw here and also
                // end as false.
                try
                {
                    var responseStream = await WebUtil.MultiPartPostAsync(url, items, CurrentClientCertificate,CurrentNetworkCredentials).ConfigureAwait(false);
                    var result = WebUtil.ReadObject<PortalItem>(responseStream);

                    return result.Succeeded;
                }
                catch (Exception)
                {
                }

                return false;
            }

            return false;
        }


        /// <summary>
        /// Saves details of the specified item to the ArcGIS Online server.
        /// </summary>
        /// <param name="item">The portal item from which the details will be modified.</param>
        /// <param name="newContent">The new content of the item.</param>
        /// <param name="extent">The new extent of the item.</param>
        /// <param name="thumbnail">The new thumbnail of the item.</param>
        /// <returns>
        /// True if the item is saved successfully; false otherwise.
        /// </returns>
        public static async Task<bool> SaveItemDetailsTask(ArcGISPortalItem item, string newContent, Envelope extent, Stream thumbnail)
        {
            // Same flow as the two-argument overload, with an optional thumbnail and extent added
            // to the posted fields.
            ArcGISPortalFolder folder = await GetFolderTaskAsync(item).ConfigureAwait(false);
            if (folder != null)
            {
                List<HttpContentItem> items = new List<HttpContentItem>()
                                               {
                                                   new HttpContentItem() { Name = "text", Value = newContent },
                                                   new HttpContentItem() { Name = "f", Value = "json" }
                                               };

                if (!string.IsNullOrEmpty(item.Url))
                {
                    items.Add(new HttpContentItem() { Name = "url", Value = item.Url });
                }

                string typeText = GetItemTypeAsText(item.Type);
                if (!string.IsNullOrEmpty(typeText))
                {
                    items.Add(new HttpContentItem() { Name = "type", Value = typeText });
                }

                // The thumbnail is posted as a file part with a PNG content type and a fixed file
                // name; the stream is passed as is and not disposed here.
                if (thumbnail != null)
                {
                    items.Add(new HttpContentItem {
                        Name = "thumbnail",
                        Type = "image/x-png",
                        Filename = "thumbnail.png",
                        Value = thumbnail });
                }

                // The extent is projected to the geographic spatial reference before it is sent,
                // so the posted bounds are in that system whatever the map's projection.
                if (extent != null)
                {
                    Geometry res = await GeometryService.ProjectEnvelope(extent, new SpatialReference(WKIDs.Geographic)).ConfigureAwait(false);

                    Envelope env = res as Envelope;
                    // Values are written as xmin,ymin,xmax,ymax with the invariant culture so
                    // decimals always use a dot; an envelope from (-120.5, 30) to (-110, 40.25)
                    // becomes "-120.5,30,-110,40.25".
                    items.Add(new HttpContentItem
                                {
                                    Name = "extent",
                                    Value = string.Format(
                                      CultureInfo.InvariantCulture,
                                      "{0},{1},{2},{3}",
                                      env.XMin,
                                      env.YMin,
                                      env.XMax,
                                      env.YMax
                                    )
                                });
                }

                string folderUrl = GetFolderUrl(folder);
                string url = Portal.SharingUrl + "content/users/" + Portal.Instance.CurrentUser.UserName + folderUrl + "/items/" + item.Id + "/update?f=json";

                if (CurrentToken != null)
                {
                    url += "&token=" + CurrentToken;
                }

                try
                {
                    var responseStream = await WebUtil.MultiPartPostAsync(url, items, CurrentClientCertificate,CurrentNetworkCredentials).ConfigureAwait(false);
                    var result = WebUtil.ReadObject<PortalItem>(responseStream);

                    return result.Succeeded;
                }
                catch ( Exception )
                {
                }

                return false;
            }

            return false;
        }

        #endregion

        #region Sharing

        /// <summary>
        /// Shares the specified item with the provided options.
        /// </summary>
        /// <param name="item">The item to share.</param>
        /// <param name="everyone">A flag indicating whether or not to share the item with everyone.</param>
        /// <param name="withOrganization">A flag indicating whether or not to share the item with the organization.</param>
        /// <param name="groupIds">An array of group identifiers with which the item is shared.</param>
        /// <returns>
        /// A value indicating whether or not the item was successfully shared with the given options.
        /// </returns>
        public static async Task<bool> ShareItemTask(ArcGISPortalItem item, bool everyone, bool withOrganization, string[] groupIds)
        {
            string url;

            var itemCollection = new List<HttpContentItem>();

            // Items owned by the current user are shared through the owner's folder URL; any other
            // item uses the item-level "content/items/{id}/share" URL instead.
            if (item.Owner == Portal.Instance.CurrentUser.UserName)
            {
                var folder = await GetFolderTaskAsync(item).ConfigureAwait(false);
                if (Portal.Instance != null && Portal.Instance.CurrentUser != null)
                {
                    var folderUrl = GetFolderUrl(folder);
                    url = Portal.SharingUrl + "content/users/" + Portal.Instance.CurrentUser.UserName + folderUrl + "/items/" + item.Id + "/share?f=json";
                    if (CurrentToken != null)
                    {
                        url += "&token=" + CurrentToken;
                    }

                    itemCollection.Add(new HttpContentItem { Name = "f", Value = "json" });
                    itemCollection.Add(new HttpContentItem { Name = "everyone", Value = everyone });
                    // The organization flag is sent as the "account" field; the non-owner branch
                    // below never sends it, so withOrganization has no effect there.
                    itemCollection.Add(new HttpContentItem { Name = "account", Value = withOrganization });
                    // Group ids are joined with a trailing separator, so ["g1", "g2"] gives "g1,
                    // g2, "; a null array gives an empty string.
                    string groups = "";
                    if (groupIds != null)
                    foreach (string groupId in groupIds)
                    {
                        groups += groupId + ", ";
                    }
                    itemCollection.Add(new HttpContentItem { Name = "groups", Value = groups });
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Non-owner path: no folder lookup, and only the everyone flag and groups are
                // posted.
                url = Portal.SharingUrl + "content/items/" + item.Id + "/share?f=json";
                if (CurrentToken != null)
                {
                    url += "&token=" + CurrentToken;
                }
                itemCollection.Add(new HttpContentItem { Name = "f", Value = "json" });
                itemCollection.Add(new HttpContentItem { Name = "everyone", Value = everyone });
                string groups = "";
                if (groupIds != null)
                foreach (string groupId in groupIds)
                {
                    groups += groupId + ", ";
                }
                itemCollection.Add(new HttpContentItem { Name = "groups", Value = groups });
            }

            // Unlike the save methods, this post and the parsing are not wrapped in a try, so
            // network or parsing exceptions reach the caller.
            var stream = await WebUtil.MultiPartPostAsync(url, itemCollection, CurrentClientCertificate, CurrentNetworkCredentials).ConfigureAwait(false);
            {
                var result = WebUtil.ReadObject<ShareItemResult>(stream);

                // Success needs a parsed result in which none of the requested group ids appear in
                // NotSharedWith; null groupIds becomes an empty array so Intersect has a sequence
                // to work on. With groupIds ["g1", "g2"] and NotSharedWith ["g2"], the result is
                // false.
                return result != null && (result.NotSharedWith == null || !result.NotSharedWith.Intersect(groupIds ?? new string[0]).Any());
            }
        }

        /// <summary>
        /// Unshares the specified item with the provided options.
        /// </summary>
        /// <param name="item">The item to unshare.</param>
        /// <param name="groupIds">An array of group identifiers from which the item is unshared.</param>
        /// <returns>
        /// A value indicating whether or not the item was successfully unshared with the given options.
        /// </returns>
        public static async Task<bool> UnshareItemTask(ArcGISPortalItem item, string[] groupIds)
        {
            string url;

            var itemCollection = new List<HttpContentItem>();

            // As with sharing, the owner uses the folder-scoped unshare URL and everyone else uses
            // the item-level one.
            if (item.Owner == Portal.Instance.CurrentUser.UserName)
            {
                var folder = await GetFolderTaskAsync(item).ConfigureAwait(false);
                var folderUrl = GetFolderUrl(folder);
                url = Portal.SharingUrl + "content/users/" + Portal.Instance.CurrentUser.UserName + folderUrl + "/items/" + item.Id + "/unshare?f=json";
                if (CurrentToken != null)
                {
                    url += "&token=" + CurrentToken;
                }

                itemCollection.Add(new HttpContentItem { Name = "f", Value = "json" });
                // Groups are joined the same way as for sharing, for example ["g1"] gives "g1, ",
                // and a null array posts an empty groups value.
                string groups = "";
                if (groupIds != null)
                foreach (string groupId in groupIds)
                {
                    groups += groupId + ", ";
                }

                itemCollection.Add(new HttpContentItem { Name = "groups", Value = groups });
            }
            else
            {
                // Non-owner path: no folder lookup; only "f" and the groups field are posted.
                url = Portal.SharingUrl + "content/items/" + item.Id + "/unshare?f=json";
                if (CurrentToken != null)
                {
                    url += "&token=" + CurrentToken;
                }

                itemCollection.Add(new HttpContentItem { Name = "f", Value = "json" });
                string groups = "";
                if (groupIds != null)
                foreach (string groupId in groupIds)
                {
                    groups += groupId + ", ";
                }

                itemCollection.Add(new HttpContentItem { Name = "groups", Value = groups });
            }

            // Exceptions from the post or the parsing are not caught here and propagate to the
            // caller.
            var stream = await WebUtil.MultiPartPostAsync(url, itemCollection, CurrentClientCertificate, CurrentNetworkCredentials).ConfigureAwait(false);
            {
                var result = WebUtil.ReadObject<UnshareItemResult>(stream);

                // Unsharing counts as successful when a result was parsed and none of the
                // requested group ids are listed in NotUnsharedFrom; a null NotUnsharedFrom means
                // no group failed.
                return result != null && (result.NotUnsharedFrom == null || !result.NotUnsharedFrom.Intersect(groupIds ?? new string[0]).Any());
            }
        }

        #endregion
        #endregion

        #endregion
    }
}
