/*
 * Turns the ArcGIS portal client's callback-based operations into Task-returning extension methods
 * for searching, portal info, users, folders, items and sharing, and adds display strings for
 * items. Most wrappers create a TaskCompletionSource, start the callback operation and complete
 * the task from the callback. A reported exception is dropped and the task completes with null, so
 * these tasks do not fault and callers must check for null. The higher-level methods chain these
 * wrappers: AddOperationView goes through AddItem and then shares the new item, and DeleteAsync
 * reads comments, removes the item and then removes the comments.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.AppCore.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Infrastructure
{
public static partial class Portal
{
	#region Search

	/// <summary>
	/// Builds one page of an item search: count is the page size and startIndex is the 1-based
	/// position of the first result. With count 10 and startIndex 11, the second page of ten is
	/// returned. The sort field enum is turned into the portal's field name before the request is
	/// sent.
	/// </summary>
	public static Task<SearchResultInfo<ArcGISPortalItem>> SearchItemsTaskAsync(this ArcGISPortal portal, string query, QuerySortField sortField, QuerySortOrder sortOrder, int count, int startIndex = 1)
	{
		var tcs = new TaskCompletionSource<SearchResultInfo<ArcGISPortalItem>>();

		var parameters = new SearchParameters()
			{
				QueryString = query,
				StartIndex = startIndex,
				Limit = count,
				SortField = GetQuerySortFieldName(sortField),
				SortOrder = sortOrder
			};

		portal.SearchItemsAsync(parameters, (results, exception) =>
			{
				// The exception is discarded and null stands for failure. TrySetResult is used so
				// that a second callback does not throw after the task has completed.
				if (exception != null)
					tcs.TrySetResult(null);
				else
					tcs.TrySetResult(results);
			});

		return tcs.Task;
	}

	/// <summary>
	/// Group search has no sort arguments and always orders results by title, ascending.
	/// </summary>
	public static Task<SearchResultInfo<ArcGISPortalGroup>> SearchGroupsTaskAsync(this ArcGISPortal portal, string query, int count, int startIndex = 1)
	{
		var tcs = new TaskCompletionSource<SearchResultInfo<ArcGISPortalGroup>>();

		var parameters = new SearchParameters()
			{
				QueryString = query,
				StartIndex = startIndex,
				Limit = count,
				SortField = GetQuerySortFieldName(QuerySortField.Title),
				SortOrder = QuerySortOrder.Ascending
			};

		portal.SearchGroupsAsync(parameters, (results, exception) =>
			{
				if (exception != null)
					tcs.TrySetResult(null);
				else
					tcs.TrySetResult(results);
			});

		return tcs.Task;
	}

	/// <summary>
	/// The thumbnail is passed only when it is a MemoryStream; any other stream becomes null.
	/// AddItem replaces the content of an operation view with the serialized current view.
	/// </summary>
	public static async Task<ArcGISPortalItem> AddOperationView(this ArcGISPortal portal, string folderId, string content, string title, string keywords, string summary, string description, System.IO.Stream thumbnail, string typeKeywords)
	{
		var portalItem = await portal.AddItem(ItemType.OperationView, folderId, content, title, keywords, summary, description, thumbnail as MemoryStream, typeKeywords);
		if (portalItem == null)
			return null;

		// Shares the item with everyone, not with the organization, and with no groups. The share
		// result is ignored, so the item is returned even if sharing fails.
		await portalItem.ShareItemTaskAsync(true, false, null);
		return portalItem;
	}

	#endregion

	#region Portal Info

	/// <summary>
	/// Treats portal info that carries a non-empty Name as belonging to an organization.
	/// </summary>
	public static bool IsOrganizationalUser(this ArcGISPortalInfo portalInfo)
	{
		return !string.IsNullOrEmpty(portalInfo.Name);
	}

	/// <summary>
	/// Wraps the single type in a one-element array and uses the multi-type overload.
	/// </summary>
	public static Task<SearchResultInfo<ArcGISPortalItem>> SearchFeaturedItemsAsync(this ArcGISPortalInfo portalInfo, ItemType itemType, string query, QuerySortField sortField, QuerySortOrder sortOrder, int count, int startIndex = 1)
	{
		return portalInfo.SearchFeaturedItemsAsync(new[] { itemType }, query, sortField, sortOrder, count, startIndex);
	}

	public static Task<SearchResultInfo<ArcGISPortalItem>> SearchFeaturedItemsAsync(this ArcGISPortalInfo portalInfo, IEnumerable<ItemType> itemTypes, string query, QuerySortField sortField, QuerySortOrder sortOrder, int count, int startIndex = 1)
	{
		// The item-type filter is always present, and a non-empty query is joined to it with AND.
		// For example, the query "tags:water" gives "<type filter> AND tags:water", while a null
		// or empty query leaves only the filter.
		var itemTypesQuery = GetItemTypesQuery(itemTypes);
		if (!string.IsNullOrEmpty(query))
			itemTypesQuery += " AND " + query;

		return portalInfo.SearchFeaturedItemsAsync(itemTypesQuery, sortField, sortOrder, count, startIndex);
	}

	/// <summary>
	/// The base overload, which the two type-filtered overloads end in. A failed search yields
	/// null.
	/// </summary>
	public static Task<SearchResultInfo<ArcGISPortalItem>> SearchFeaturedItemsAsync(this ArcGISPortalInfo portalInfo, string query, QuerySortField sortField, QuerySortOrder sortOrder, int count, int startIndex = 1)
	{
		var tcs = new TaskCompletionSource<SearchResultInfo<ArcGISPortalItem>>();

		var parameters = new SearchParameters()
			{
				QueryString = query,
				StartIndex = startIndex,
				Limit = count,
				SortField = GetQuerySortFieldName(sortField),
				SortOrder = sortOrder
			};

		portalInfo.SearchFeaturedItemsAsync(parameters, (results, exception) =>
			{
				if (exception != null)
					tcs.TrySetResult(null);
				else
					tcs.TrySetResult(results);
			});

		return tcs.Task;
	}

	#endregion

	#region User

	/// <summary>
	/// Initializes the user from userName and resolves to the user object given by the callback, or
	/// to null on error.
	/// </summary>
	public static Task<ArcGISPortalUser> InitializeTaskAsync(this ArcGISPortalUser user, string userName)
	{
		var tcs = new TaskCompletionSource<ArcGISPortalUser>();

		user.InitializeAsync(userName, (newUser, exception) =>
			{
				if (exception != null)
					tcs.TrySetResult(null);
				else
					tcs.TrySetResult(newUser);
			});

		return tcs.Task;
	}

	public static Task<IEnumerable<ArcGISPortalItem>> GetItemsAsync(this ArcGISPortalUser user)
	{
		var tcs = new TaskCompletionSource<IEnumerable<ArcGISPortalItem>>();

		user.GetItemsAsync((items, exception) =>
			{
				if (exception != null)
					tcs.TrySetResult(null);
				else
					tcs.TrySetResult(items);
			});

		return tcs.Task;
	}

	public static Task<IEnumerable<ArcGISPortalFolder>> GetFoldersAsync(this ArcGISPortalUser user)
	{
		var tcs = new TaskCompletionSource<IEnumerable<ArcGISPortalFolder>>();

		user.GetFoldersAsync((folders, exception) =>
			{
				if (exception != null)
					tcs.TrySetResult(null);
				else
					tcs.TrySetResult(folders);
			});

		return tcs.Task;
	}

	public static Task<ArcGISPortalFolder> GetFolderTaskAsync(this ArcGISPortalUser user, string folderId)
	{
		var tcs = new TaskCompletionSource<ArcGISPortalFolder>();
		// The folder is bound to Instance.CurrentUser with its Id preset, and is then initialized
		// from folderId.
		var portalFolder = new ArcGISPortalFolder(Instance.CurrentUser) { Id = folderId };
		portalFolder.InitializeAsync(folderId, (portalFolderInitialized, exception) =>
			{
				if (exception != null)
					tcs.TrySetResult(null);
				else
					tcs.TrySetResult(portalFolderInitialized);
			});

		return tcs.Task;
	}

	public static Task<IEnumerable<ArcGISPortalGroup>> GetGroupsAsync(this ArcGISPortalUser user)
	{
		var tcs = new TaskCompletionSource<IEnumerable<ArcGISPortalGroup>>();

		user.GetGroupsAsync((groups, exception) =>
			{
				if (exception != null)
					tcs.TrySetResult(null);
				else
					tcs.TrySetResult(groups);
			});

		return tcs.Task;
	}

	public static Task<IEnumerable<ArcGISPortalUserTag>> GetUserTagsAsync(this ArcGISPortalUser user)
	{
		var tcs = new TaskCompletionSource<IEnumerable<ArcGISPortalUserTag>>();

		user.GetUserTagsAsync((tags, exception) =>
			{
				if (exception != null)
					tcs.TrySetResult(null);
				else
					tcs.TrySetResult(tags);
			});

		return tcs.Task;
	}

	#endregion

	#region Folder

	/// <summary>
	/// Initializes the folder by id and resolves to the folder given by the callback, or to null on
	/// error.
	/// </summary>
	public static Task<ArcGISPortalFolder> InitializeTaskAsync(this ArcGISPortalFolder folder, string folderId)
	{
		var tcs = new TaskCompletionSource<ArcGISPortalFolder>();

		folder.InitializeAsync(folderId, (portalFolder, exception) =>
			{
				if (exception != null)
					tcs.TrySetResult(null);
				else
					tcs.TrySetResult(portalFolder);
			});

		return tcs.Task;
	}

	public static Task<IEnumerable<ArcGISPortalItem>> GetItemsAsync(this ArcGISPortalFolder folder)
	{
		var tcs = new TaskCompletionSource<IEnumerable<ArcGISPortalItem>>();

		folder.GetItemsAsync((items, exception) =>
			{
				if (exception != null)
					tcs.TrySetResult(null);
				else
					tcs.TrySetResult(items);
			});

		return tcs.Task;
	}

	#endregion

	#region Item

	/// <summary>
	/// Internal. Loads an item by id and resolves to null when loading fails.
	/// </summary>
	internal static Task<ArcGISPortalItem> InitializeTaskAsync(this ArcGISPortalItem item, string itemId)
	{
		var tcs = new TaskCompletionSource<ArcGISPortalItem>();

		item.InitializeAsync(itemId, (portalItem, exception) =>
		{
			if (exception != null)
				tcs.TrySetResult(null);
			else
				tcs.TrySetResult(portalItem);
		});

		return tcs.Task;
	}

	/// <summary>
	/// outputFormat is passed through as given. A null value leaves the format to the portal's
	/// default.
	/// </summary>
	public static Task<Stream> GetDataAsync(this ArcGISPortalItem item, string outputFormat = null)
	{
		var tcs = new TaskCompletionSource<Stream>();

		item.GetItemDataAsync(outputFormat, (stream, exception) =>
		{
			if (exception != null)
				tcs.TrySetResult(null);
			else
				tcs.TrySetResult(stream);
		});

		return tcs.Task;
	}

	public static Task<IEnumerable<ArcGISPortalComment>> GetCommentsAsync(this ArcGISPortalItem item)
	{
		var tcs = new TaskCompletionSource<IEnumerable<ArcGISPortalComment>>();

		item.GetCommentsAsync((comments, exception) =>
			{
				if (exception != null)
					tcs.TrySetResult(null);
				else
					tcs.TrySetResult(comments);
			});

		return tcs.Task;
	}

	/// <summary>
	/// Reports the item removal result only; comments are fetched first and removed only after a
	/// successful item removal, and a null comment list skips that step.
	/// </summary>
	public static async Task<bool> DeleteAsync(this ArcGISPortalItem item)
	{
		// A failed comment fetch yields null and does not stop the removal.
		var comments = await item.GetCommentsAsync();

		var successfullyRemoved = await item.RemoveItemAsync();

		// Comments are removed one at a time, in order. Their individual results are not checked.
		if (successfullyRemoved && comments != null)
			foreach (var comment in comments)
				await item.RemoveCommentAsync(comment.Id);

		return successfullyRemoved;
	}

	/// <summary>
	/// Resolves the folder through the item's owner and FolderId.
	/// </summary>
	public static async Task<ArcGISPortalFolder> GetFolderTaskAsync(this ArcGISPortalItem item)
	{
		return await item.User.GetFolderTaskAsync(item.FolderId);
	}

	#endregion

	#region ArcGISPortal Item Extensions

	/// <summary>
	/// Before uploading, the request is shaped by item type. A MapArea also sends its content as
	/// region-of-interest JSON with a fixed thumbnail path. An OperationView ignores the given
	/// content, serializes the current view instead, and prefixes the title, so "Ops" becomes
	/// "OperationalView_Ops". Other types pass through unchanged.
	/// </summary>
	public static async Task<ArcGISPortalItem> AddItem(this ArcGISPortal portal, ItemType itemType, string folderId, string content, string title, string keywords, string summary, string description, System.IO.Stream thumbnail, string typeKeywords)
	{
		string regionOfInterestJson = null;
		string regionOfInterestThumbnail = null;
		var mapAreaThumbnail = thumbnail as MemoryStream;

		switch (itemType)
		{
			case ItemType.MapArea:
				regionOfInterestJson = content;
				regionOfInterestThumbnail = "thumbnail/regionInterest.png";
				break;

			case ItemType.OperationView:
				content = await UIAssemblyLibrary.OperationalView.Serialize();
				title = string.Format("{0}_{1}", typeof(OperationalView).Name, title);
				break;
		}

		// The region-of-interest stream is made only when JSON exists, which means only for
		// MapArea items with non-empty content; every other case sends null.
		var addResult = await portal.AddItemTaskAsync(
			itemType,
			folderId,
			content,
			title,
			keywords,
			summary,
			description,
			!string.IsNullOrEmpty(regionOfInterestJson) ? new MemoryStream(regionOfInterestJson.UTF8ToBytes()) : null,
			regionOfInterestThumbnail,
			mapAreaThumbnail,
			typeKeywords);

		// A missing or unsuccessful add result gives null.
		if (addResult == null || !addResult.Success)
			return null;

		// Re-reads the new item by the returned id, so the caller gets the item as the portal now
		// holds it.
		return await portal.GetArcGISPortalItemTaskAsync(addResult.ItemId);
	}

	/// <summary>
	/// Replaces the item's file while resending its current title, description, summary, tags and
	/// thumbnail path, so those properties stay as they are.
	/// </summary>
	public static async Task<bool> UpdateFileTaskAsync(this ArcGISPortalItem item, string newContent)
	{
		var properties = new ItemProperties { Title = item.Title, Description = item.Description, Summary = item.Summary, Tags = item.Tags, ThumbnailFilePath = item.ThumbnailFilePath };

		return await item.User.UpdateItemFileTaskAsync(
			item.FolderId,
			item.Id,
			properties,
			newContent,
			null,
			item.ThumbnailFilePath,
			item.Thumbnail as MemoryStream);
	}

	/// <summary>
	/// extent is dereferenced to convert it, so it must not be null. thumbnail is optional and is
	/// sent as given, alongside the item's existing thumbnail path.
	/// </summary>
	public static async Task<bool> UpdateContentTaskAsync(this ArcGISPortalItem item, string newContent, Envelope extent, Stream thumbnail = null)
	{
		return await item.User.UpdateItemContentTaskAsync(
			item.Id,
			newContent,
			1,
			1,
			extent.AsImportArcGISExtents(),
			null,
			null,
			thumbnail,
			item.ThumbnailFilePath,
			string.Empty);
	}

	#endregion

	#region Share/Unshare


	/// <summary>
	/// Sharing and unsharing go through the item's owning User, keyed by the item's Id. The bool
	/// result is the one that user call reports.
	/// </summary>
	public static async Task<bool> ShareItemTaskAsync(this ArcGISPortalItem item, bool everyone, bool withOrganization, string[] groupIds)
	{
		return await item.User.ShareItemTaskAsync(item.Id, everyone, withOrganization, groupIds);
	}

	public static async Task<bool> UnshareItemTaskAsync(this ArcGISPortalItem item, string[] groupIds)
	{
		return await item.User.UnshareItemTaskAsync(item.Id, groupIds);
	}

	public static async Task<bool> ShareItemTaskAsync(this ArcGISPortalItem item, string groupId)
	{
		return await item.User.ShareItemTaskAsync(item.Id, groupId);
	}

	public static async Task<bool> UnshareItemTaskAsync(this ArcGISPortalItem item, string groupId)
	{
		return await item.User.UnshareItemTaskAsync(item.Id, groupId);
	}

	/// <summary>
	/// Resolves to the item's sharing info, or to null when the request reports an error.
	/// </summary>
	public static Task<ArcGISPortalSharingInfo> GetSharedGroupsTaskAsync(this ArcGISPortalItem item)
	{
		var tcs = new TaskCompletionSource<ArcGISPortalSharingInfo>();

		item.GetSharingInfoAsync((sharingInfo, exception) =>
		{
			if (exception != null)
				tcs.TrySetResult(null);
			else
				tcs.TrySetResult(sharingInfo);
		});

		return tcs.Task;
	}

	#endregion

	#region ArcGISPortalItem

	/// <summary>
	/// Maps the item's access level to a localized label. A null item gives null. For organization
	/// access, the organization's name is used when known; otherwise the generic organization label
	/// is used.
	/// </summary>
	public static string GetItemAccessString(this ArcGISPortalItem portalItem)
	{
		if (portalItem == null)
			return null;

		string organizationName = null;
		if ((portalItem.ArcGISPortal != null) && portalItem.ArcGISPortal.ArcGISPortalInfo != null)
			organizationName = portalItem.ArcGISPortal.ArcGISPortalInfo.Name;

		switch (portalItem.Access)
		{
			case PortalAccess.Public:
				return StringResources.PortalAccessPublic;
			case PortalAccess.Org:
				return organizationName ?? StringResources.PortalAccessOrganization;
			case PortalAccess.Shared:
				return StringResources.PortalAccessShared;
			case PortalAccess.Private:
				return StringResources.PortalAccessPrivate;
			default:
				// Any access value outside the four handled cases throws.
				throw new System.ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Looks up a localized type name under the key "ItemType" plus the enum name; a type named X
	/// uses the key "ItemTypeX". When no resource exists, the plain enum name is returned. A null
	/// item gives null.
	/// </summary>
	public static string GetItemTypeString(this ArcGISPortalItem item)
	{
		if (item == null)
			return null;

		string unlocalizedString = item.Type.ToString();
		var itemType = StringResources.ResourceManager.GetString("ItemType" + item.Type);

		return itemType ?? unlocalizedString;
	}

	#endregion
}
}
