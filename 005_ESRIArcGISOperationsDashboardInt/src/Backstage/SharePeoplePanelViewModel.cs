/*
 * Drives the people-sharing editor for an operation's content item. It covers sharing with
 * everyone, with the organization and with groups, and whether those settings also apply to items
 * the operation references. Construction starts an async load that reads the item's access level,
 * asks the portal which groups hold the item, and builds a title-sorted list of the user's visible
 * groups with the already-shared ones marked. IsBusy stays true until that load finishes. Any
 * change to a share flag, to a group's IsShared or to PropagateSettings raises IsModified, which
 * CanOk reports. Ok sends the settings to the portal, and Deactivate asks the user to save or
 * reload when edits are pending.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Bing;
using ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client.Portal;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    internal class SharePeoplePanelViewModel : ViewModel, IScreen
    {
        private readonly OperationViewModel _operationViewModel;
        private readonly SharePanelViewModel _sharePanelViewModel;
        private bool _isModified;

        /// <summary>
        /// Starts true so the view shows busy until Init finishes.
        /// </summary>
        private bool _isBusy = true;
        private bool _sharedWithEveryone;
        private bool _sharedWithOrganization;
        /// <summary>
        /// By default the same sharing is applied to owned referenced items as well.
        /// </summary>
        private bool _propagateSettings = true;

        /// <summary>
        /// Null until Init finishes, and UpdateSettings does nothing while it is null.
        /// </summary>
        private List<GroupShareSetting> _groupShareSettings;

        public SharePeoplePanelViewModel(SharePanelViewModel sharePanelViewModel, OperationViewModel operationViewModel)
        {
            _sharePanelViewModel = sharePanelViewModel;
            _operationViewModel = operationViewModel;
            // Init is async void. It runs synchronously up to its first await, which sets both
            // share flags, then returns here while the groups load in the background.
            Init();

            // Build the list of referenced items
            ReferencedItems = new ObservableCollection<ReferencedItemViewModel>();

            foreach (var referencedItem in operationViewModel.AddInIds)
            {
                // Add-in ids containing ".json" are skipped; every other add-in id becomes a
                // referenced item.
                if (!referencedItem.Contains(".json"))
                    ReferencedItems.Add(new ReferencedItemViewModel(referencedItem));
            }

            // There is no duplicate check, so an id referenced by several widgets is added, and
            // later updated, once per reference.
            foreach (var w in operationViewModel.Widgets)
            {
                if (w.ReferencedItems != null)
                {
                    foreach (var referencedItem in w.ReferencedItems)
                    {
                        ReferencedItems.Add(new ReferencedItemViewModel(referencedItem));
                    }
                }
            }

            foreach (var ds in operationViewModel.StandaloneDataSources)
            {
                // Only feature service sources that carry a service item id count as referenced
                // items.
                if (ds.Type == AppCore.Widgets.DataSourceType.FeatureService
                    && ((AppCore.Widgets.FeatureServiceDataSource)ds).ServiceItemId != null)
                {
                    ReferencedItems.Add(new ReferencedItemViewModel(((AppCore.Widgets.FeatureServiceDataSource)ds).ServiceItemId));
                }
            }
        }

        private async void Init()
        {
            var content = _operationViewModel.ContentItem;
            var portalAccess = content.Access;
            // Public access counts as shared with everyone only when this user may share publicly;
            // otherwise the flag is false.
            SharedWithEveryone = CanShareWithEveryone ? (portalAccess == PortalAccess.Public) : false;

            // Public access implies organization access, so both Org and Public set this flag.
            SharedWithOrganization = (portalAccess == PortalAccess.Org || portalAccess == PortalAccess.Public);

            // The setters above raised IsModified; the reset at the end of this method clears it
            // again.
            ArcGISPortalSharingInfo sharingInfo = await Portal.GetSharedGroupsTaskAsync(_operationViewModel.ContentItem.Item);

            string[] currentGroupIds = null;
            // Null sharing info leaves every group unmarked.
            if (sharingInfo != null && sharingInfo.GroupIds != null)
                currentGroupIds = sharingInfo.GroupIds.ToArray();

            var groupShareSettings = new List<GroupShareSetting>();

            var groups = await Portal.GetGroupsAsync(Portal.Instance.CurrentUser);
            if (groups != null)
            {
                foreach (var group in groups)
                {
                    string userName = Portal.Instance.CurrentUser.UserName;
                    // A group is shown when the user owns either the operation item or the group.
                    bool showGroup = _operationViewModel.ContentItem.Owner == userName || group.Owner == userName;

                    // Cannot determine if you are an owner of a viewonly group
                    if (group.IsViewOnly)
                        showGroup = group.Owner == userName ? showGroup : false;

                    if (showGroup)
                    {
                        GroupShareSetting sharingGroupSetting = new GroupShareSetting(this, group);
                        groupShareSettings.Add(sharingGroupSetting);

                        if (currentGroupIds != null)
                        {
                            foreach (var id in currentGroupIds)
                            {
                                // Setting IsShared also marks the panel modified, which the final
                                // reset undoes.
                                if (id == group.Id)
                                    sharingGroupSetting.IsShared = true;
                            }
                        }
                    }
                }
            }
            // Sorted by title with a culture-sensitive comparison.
            groupShareSettings.Sort((groupA, groupB) => String.Compare(groupA.Group.Title, groupB.Group.Title));
            GroupShareSettings = groupShareSettings;
            IsBusy = false;
            // Clears the flag raised by the setters and group marks during loading, so CanOk
            // starts false.
            IsModified = false;
        }

        public bool IsOwner
        {
            get
            {
                return (Portal.Instance.CurrentUser.UserName == _operationViewModel.ContentItem.Owner);
            }
        }
        public bool PropagateSettings
        {
            get { return _propagateSettings; }
            set
            {
                if (SetProperty(ref _propagateSettings, value, "PropagateSettings"))
                    IsModified = true;
            }
        }

        public ObservableCollection<ReferencedItemViewModel> ReferencedItems { get; private set; }

        public List<GroupShareSetting> GroupShareSettings
        {
            get
            {
                return _groupShareSettings;
            }
            set
            {
                SetProperty(ref _groupShareSettings, value, "GroupShareSettings");
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value, "IsBusy"); }
        }

        public bool IsModified
        {
            get { return _isModified; }
            set
            {
                // CanOk mirrors IsModified, so its change is announced as well.
                if (SetProperty(ref _isModified, value, "IsModified"))
                    NotifyPropertyChanged(() => CanOk);
            }
        }

        public bool SharedWithEveryone
        {
            get { return _sharedWithEveryone; }
            set
            {
                if (SetProperty(ref _sharedWithEveryone, value, "SharedWithEveryone"))
                {
                    IsModified = true;

                    // Only turning public sharing on triggers the map check.
                    if (_sharedWithEveryone)
                    {
                        ValidateBingLayers();
                    }
                }
            }
        }

        private void ValidateBingLayers()
        {
            // No warning is needed when the portal allows Bing content to be shared publicly.
            if (Portal.Instance.ArcGISPortalInfo.CanShareBingPublic == true)
                return;
            
            foreach (var w in _operationViewModel.Widgets)
            {
                var mapWidget = w as MapWidgetViewModel;
                if (mapWidget != null && mapWidget.IsInitialized)
                {
                    // Any TileLayer among the leaf layers of an initialized map widget triggers
                    // one warning, then the scan stops.
                    var bingLayer = mapWidget.Layers.EnumerateLeaves().FirstOrDefault(l=>l is TileLayer); 
                    if (bingLayer != null)
                    {
                        DialogManager.ShowMessageBox(StringResources.BingSharingPublicWarning, StringResources.Share, MessageBoxButton.OK, MessageBoxImage.None);
                        return;
                    }
                }
            }
        }

        public bool CanShareWithEveryone
        {
            get
            {
                // Public sharing is refused only when the portal disallows it and the user is
                // organizational or the portal is private. A non-organizational user on another
                // mode still gets true.
                if (!Portal.Instance.ArcGISPortalInfo.CanSharePublic)
                {
                    if (Portal.IsOrganizationalUser(Portal.Instance.ArcGISPortalInfo) || Portal.Instance.ArcGISPortalInfo.PortalMode == PortalMode.PrivateArcGIS)
                        return false;
                }

                return true;
            }
        }

        public bool SharedWithOrganization
        {
            get { return _sharedWithOrganization; }
            set
            {
                if (SetProperty(ref _sharedWithOrganization, value, "SharedWithOrganization"))
                    IsModified = true;

            }
        }

        public string LinkText { get { return _sharePanelViewModel.LinkUri; } }

        public bool CanOk { get { return IsModified; } }

        public void Ok()
        {
            // UpdateSettings is async void, so the flag is cleared once the first request has
            // started, not after it completes. The catch block sets it back on failure.
            UpdateSettings();
            IsModified = false;
        }

        private async void UpdateSettings()
        {
            if (GroupShareSettings == null)
                return;

            // Held until the finally block, which covers both success and failure.
            IsBusy = true;

            var shareGroupIds = new List<string>();

            // Also update group settings
            foreach (var setting in GroupShareSettings)
            {
                if (setting.IsShared)
                    shareGroupIds.Add(setting.Group.Id);
            }

            // The same group list is applied to every updated item.
            var groupIds = shareGroupIds.ToArray();

            try
            {
                // Referenced items are updated before the operation item.
                if (_propagateSettings)
                {
                    // Update share settings on referenced items
                    foreach (var referencedItem in ReferencedItems)
                    {
                        // Referenced items the user does not own are left unchanged.
                        if (referencedItem.IsOwner)
                            await referencedItem.Item.UpdateSharingTaskAsync(_sharedWithEveryone, _sharedWithOrganization, groupIds);
                    }
                }

                await _operationViewModel.ContentItem.UpdateSharingTaskAsync(_sharedWithEveryone, _sharedWithOrganization, groupIds);
            }
            catch (Exception ex)
            {
                IsModified = true;
                DialogManager.ShowMessageBox(ex.Message, StringResources.Share, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void CopyLinkToClipboard()
        {
            try
            {
                Clipboard.SetText(LinkText);
            }
            catch
            {
                // The clipboard is not always available, ignore any exceptions
            }
        }

        public void Activate()
        {
            // Nothing else to do
        }

        public void Deactivate()
        {
            // With no pending edits there is nothing to ask.
            if (!IsModified)
                return;
            // Yes saves the edits; No reloads the state from the portal through Init, discarding
            // them.
            if (DialogManager.ShowMessageBox(StringResources.ShareAskUpdateMessage, StringResources.Share, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                Ok();
            else
                Init();

            // Cleared in both cases. When reloading, Init clears it again after its awaits finish.
            IsModified = false;
        }
    }

    /// <summary>
    /// Holds one row per visible group and reports each real change of its share mark to the owning
    /// panel as a pending edit.
    /// </summary>
    internal class GroupShareSetting : ViewModel
    {
        private readonly SharePeoplePanelViewModel _panel;
        private readonly ArcGISPortalGroup _group;
        private bool _isShared;

        public GroupShareSetting(SharePeoplePanelViewModel panel, ArcGISPortalGroup group)
        {
            _panel = panel;
            _group = group;
        }

        public ArcGISPortalGroup Group { get { return _group; } }

        public bool IsShared
        {
            get { return _isShared; }
            set
            {
                // Only an actual change of value marks the panel modified.
                if (SetProperty(ref _isShared, value, "IsShared"))
                    _panel.IsModified = true;
            }
        }
    }
}
