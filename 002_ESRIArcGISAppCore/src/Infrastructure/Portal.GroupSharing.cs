using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Portal;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.AppCore.Infrastructure
{
    /// <summary>
    /// Helper methods to interact with the online Arcgis web site.
    /// </summary>
    /// <remarks>
    /// This class leverages the Portal API, but provides easier access
    /// </remarks>
    public static partial class Portal
    {
        #region Free Functions

        /// <summary>
        /// Provides the credential to use for the given URL when a credential challenge occurs.
        /// </summary>
        /// <param name="url">The URL that requires a credential.</param>
        internal delegate IdentityManager.Credential CredentialChallengeDelegate(string url);

        #endregion

        /// <summary>
        /// Shares an item with a group.
        /// </summary>
        /// <param name="item">The item to share.</param>
        /// <param name="groupId">The id of the group to share with.</param>
        /// <returns>Tru if the item was succesfully shared with the group.
        /// False if the item was not shared with the group.</returns>
        public static async Task<bool> ShareItemWithGroup(ArcGISPortalItem item, String groupId)
        {
            // Any exception from the share request, including a network or portal failure, is
            // reported as false, so callers cannot tell a rejected share from a failed request.
            try
            {
                var result = await item.ShareTaskAsync(new List<String>() { groupId });

                // The group counts as shared unless the portal lists it as not shared; a null list
                // and an empty list both mean success.
                return result.NotSharedWith == null || !result.NotSharedWith.Any();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes an item from a group.
        /// </summary>
        /// <param name="item">The item to unshare.</param>
        /// <param name="groupId">The id of the group to unshare with.</param>
        /// <returns>Tru if the item was succesfully unshared from the group.
        /// False if the item was not unshared from the group.</returns>
        public static async Task<bool> UnshareItemFromGroup(ArcGISPortalItem item, String groupId)
        {
            // Failures surface only as false, in the same way as when sharing.
            try
            {
                var result = await item.UnshareTaskAsync(new List<String>() { groupId });

                // A null or empty NotUnsharedFrom list means the single requested group was
                // removed.
                return result.NotUnsharedFrom == null || !result.NotUnsharedFrom.Any();
            }
            catch
            {
                return false;
            }
        }
    }
}
