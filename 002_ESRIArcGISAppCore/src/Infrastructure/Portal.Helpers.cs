/*
 * Helpers for a partial static portal class. They turn a callback-based attachment query into a
 * Task, and build search-query text from item types and sort fields. They also format a folder URL
 * segment and declare data-contract classes that map JSON member names to properties. To build an
 * item-type filter, GetItemTypesQuery joins the clauses from GetItemTypeQuery with OR, and each
 * clause's type text comes from the EnumMember attribute via GetItemTypeAsText. IsAnonymousUser
 * reads the shared Instance's current user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Resources;

using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.Client.Bing;
using ESRI.ArcGIS.Client.Tasks;
using System.Security.Authentication;
using ESRI.ArcGIS.Client.FeatureService;
using ESRI.ArcGIS.Client.Toolkit;
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Toolkit.DataSources;

namespace ESRI.ArcGIS.AppCore.Infrastructure
{
	public static partial class Portal
	{
		public static Task<IEnumerable<AttachmentInfo>> QueryAttachmentInfosTaskAsync( this FeatureLayer layer, Graphic graphic )
		{
			// The TaskCompletionSource bridges the two callbacks into one task. The failure
			// callback sets a null result instead of faulting, so callers must check for null, and
			// the exception is dropped. TrySetResult keeps a second callback from throwing.
			var tcs = new TaskCompletionSource<IEnumerable<AttachmentInfo>>();

			// Call the query on the layer
			layer.QueryAttachmentInfos(
				graphic,
				( attachmentInfos ) => tcs.TrySetResult( attachmentInfos ),
				( exception ) => tcs.TrySetResult( null ) );

			// The task completes only when one of the two callbacks runs.
			return tcs.Task; // Return the task that signals the result
		}

		/// <summary>
		/// Creates a comma separated string from the given strings.
		/// </summary>
		internal static string StringEnumToCommaSeparatedString( IEnumerable<string> strings )
		{
			// A null sequence gives the same empty string as an empty one.
			if (strings == null)
			{
				return "";
			}

			string commaSeparated = "";
			foreach (string s in strings)
			{
				// The separator goes before every item but the first, so {"a","b","c"} gives "a,
				// b, c".
				if (commaSeparated.Length > 0)
				{
					commaSeparated += ", ";
				}
				commaSeparated += s;
			}
			return commaSeparated;
		}

		#region Private Methods

		private static string GetQuerySortFieldName( QuerySortField sortField )
		{
			// These return portal field names for sorting. Relevance and any unlisted value give
			// an empty string.
			switch (sortField)
			{
				case QuerySortField.Popularity:
					return "numViews";

				case QuerySortField.Rating:
					return "avgRating";

				case QuerySortField.Date:
					return "uploaded";

				case QuerySortField.Modified:
					return "modified";

				case QuerySortField.Title:
					return "title";

				case QuerySortField.Name:
					return "name";

				case QuerySortField.NumberOfComments:
					return "numComments";

				case QuerySortField.Relevance:
				default:
					return "";
			}
		}

		private static string GetItemTypeAsText( ItemType itemType )
		{
			string enumName = itemType.ToString();
			// The enum value's name is used to find its field by reflection, so the attribute on
			// that member can be read.
			var fieldInfo = itemType.GetType().GetField( enumName );
			// SingleOrDefault allows at most one EnumMember attribute. If one exists, its Value is
			// the text; otherwise the plain member name is used.
			var enumMemberAttribute = fieldInfo.GetCustomAttributes( typeof( System.Runtime.Serialization.EnumMemberAttribute ), false ).SingleOrDefault()
				as System.Runtime.Serialization.EnumMemberAttribute;
			if (enumMemberAttribute != null)
			{
				return enumMemberAttribute.Value;
			}
			else
			{
				return enumName;
			}
		}

		private static string GetItemTypesQuery( IEnumerable<ItemType> itemTypes )
		{
			// Returning null rather than an empty string signals that there is no type filter at
			// all.
			if ((itemTypes == null) || (!itemTypes.Any()))
			{
				return null;
			}
			var strings = new StringBuilder();
			strings.Append( "(" );
			// The first clause gets no prefix and each later one gets " OR ". For types X and Y
			// this gives (type:"X" OR type:"Y").
			strings.Append( GetItemTypeQuery( itemTypes.First() ) );
			foreach (var itemType in itemTypes.Skip( 1 ))
			{
				strings.Append( " OR " ).Append( GetItemTypeQuery( itemType ) );
			}
			strings.Append( ")" );
			return strings.ToString();
		}

		private static string GetItemTypeQuery( ItemType itemType )
		{
			// A web map clause also excludes items of type "Web Mapping Application".
			if (itemType == ItemType.WebMap)
			{
				return string.Format( "type:\"{0}\" -type:\"Web Mapping Application\"", GetItemTypeAsText( ItemType.WebMap ) );
			}
			else if (itemType == ItemType.Featurecollection)
			{
				// A feature collection clause also excludes items whose type keywords include "by
				// value".
				return string.Format( "type:\"{0}\" AND -typekeywords:\"by value\"", GetItemTypeAsText( ItemType.Featurecollection ) );
			}

			string q = "";
			string itemTypeText = GetItemTypeAsText( itemType );
			// Empty type text gives an empty clause, which GetItemTypesQuery still joins with OR.
			if (!string.IsNullOrEmpty( itemTypeText ))
			{
				q = string.Format( "type:\"{0}\"", itemTypeText );
			}
			return q;
		}

		#endregion Private Methods


		#region Internal Methods

		internal static string GetFolderUrl( ArcGISPortalFolder folder )
		{
			// This returns "/" plus the folder id, or an empty string when there is no folder or
			// id. Appending the result therefore leaves a URL unchanged when no folder is given.
			if (folder == null || string.IsNullOrEmpty( folder.Id ))
			{
				return "";
			}
			return "/" + folder.Id;
		}

		// Result of initializing the portal
		private class PortalInitializeResult
		{
			/// <summary>
			/// Holds the initialized portal together with any exception raised while initializing
			/// it.
			/// </summary>
			public ArcGISPortal Portal { get; set; }
			public Exception Exception { get; set; }
		}

		// Base class for results with no result and only a success value
		[System.Runtime.Serialization.DataContract]
		internal class Success
		{
			/// <summary>
			/// Maps the JSON "success" flag; every result class derived from Success inherits it.
			/// </summary>
			[System.Runtime.Serialization.DataMember( Name = "success" )]
			public bool Succeeded { get; set; }
		}

		[System.Runtime.Serialization.DataContract]
		internal class PortalItem : Success
		{
			[System.Runtime.Serialization.DataMember( Name = "id" )]
			public string Id { get; set; }
		}

		[System.Runtime.Serialization.DataContract]
		internal class Folder : Success
		{
			[System.Runtime.Serialization.DataMember( Name = "username" )]
			public string UserName { get; set; }
			[System.Runtime.Serialization.DataMember( Name = "id" )]
			public string Id { get; set; }
			[System.Runtime.Serialization.DataMember( Name = "title" )]
			public string Title { get; set; }
		}

		[System.Runtime.Serialization.DataContract]
		internal class DeleteFolderResult : Success
		{
			[System.Runtime.Serialization.DataMember( Name = "folder" )]
			public Folder Folder { get; set; }
		}

		[System.Runtime.Serialization.DataContract]
		internal class CreateFolderResult : Success
		{
			[System.Runtime.Serialization.DataMember( Name = "folder" )]
			public Folder Folder { get; set; }
		}

		[System.Runtime.Serialization.DataContract]
		internal class ShareItemResult
		{
			/// <summary>
			/// Lists the targets the item was not shared with.
			/// </summary>
			[System.Runtime.Serialization.DataMember( Name = "notSharedWith" )]
			public string[] NotSharedWith { get; set; }

			[System.Runtime.Serialization.DataMember( Name = "itemId" )]
			public string ItemId { get; set; }
		}

		[System.Runtime.Serialization.DataContract]
		internal class UnshareItemResult
		{
			/// <summary>
			/// Lists the targets the item could not be unshared from.
			/// </summary>
			[System.Runtime.Serialization.DataMember( Name = "notUnsharedFrom" )]
			public string[] NotUnsharedFrom { get; set; }

			[System.Runtime.Serialization.DataMember( Name = "itemId" )]
			public string ItemId { get; set; }
		}

		[System.Runtime.Serialization.DataContract]
		internal class GroupMemberships
		{
			/// <summary>
			/// The user's groups arrive split into three arrays: admin membership, plain membership
			/// and other.
			/// </summary>
			[System.Runtime.Serialization.DataMember( Name = "admin" )]
			public Group[] GroupsWithAdminMembership { get; set; }
			[System.Runtime.Serialization.DataMember( Name = "member" )]
			public Group[] GroupsWithNormalMembership { get; set; }
			[System.Runtime.Serialization.DataMember( Name = "other" )]
			public Group[] OtherGroups { get; set; }
		}

		[System.Runtime.Serialization.DataContract]
		internal class Group
		{
			[System.Runtime.Serialization.DataMember( Name = "id" )]
			public string Id { get; set; }
		}


		#endregion Internal Methods


		#region Properties

		public static bool IsAnonymousUser
		{
			// This is true whenever the shared Instance has no current user.
			get { return Instance.CurrentUser == null; }
		}

		#endregion Properties
	}
}
