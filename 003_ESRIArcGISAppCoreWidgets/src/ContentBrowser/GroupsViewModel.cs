/*
 * Lists the signed-in portal user's groups sorted by title and shows the items of whichever group
 * is selected. Activate starts an asynchronous load that fills Groups, sets the empty and loading
 * flags, then selects the first group. Setting SelectedGroup clears the current items and starts a
 * group search. Each search takes a version number, so a late reply for an earlier selection is
 * dropped and does not clear the busy flag. Deactivate empties the list again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;


namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    internal class GroupsViewModel : BrowserPanelViewModel, IScreen
    {
        #region Fields

        /// <summary>
        /// Page size passed to each group search and to the loader that fetches later pages.
        /// </summary>
        private const Int32 CMaxItems = 100;
        private ArcGISPortalGroup _selectedGroup;
        private Boolean _hasNoGroups;
        private Boolean _isLoadingGroups;
        /// <summary>
        /// Incremented by each group search; a reply whose captured value no longer matches this is
        /// stale.
        /// </summary>
        private Int32 _groupSearchVersion;
        #endregion
       
        #region Constructors
        public GroupsViewModel(ContentBrowserDialogViewModel owner, IList<ItemType> types)
            : base(owner, types)
        {
            Title = StringResources.GroupsPanelTitle;
        }

        #endregion

        #region Methods
        public void Activate()
        {
            Initialize();
        }

        public void Deactivate()
        {
            // Groups has an auto-property setter that raises nothing, so the change is announced
            // by hand on the next line.
            Groups = null;
            NotifyPropertyChanged(() => Groups);
            HasNoGroups = false;
        }
        #endregion

        #region Properties
        public List<ArcGISPortalGroup> Groups { get; private set; }
        public Boolean HasNoGroups
        {
            get { return _hasNoGroups; }
            private set
            {
                SetProperty(ref _hasNoGroups, value, "HasNoGroups");
            }
        }
        public Boolean IsLoadingGroups
        {
            get { return _isLoadingGroups; }
            private set
            {
                SetProperty(ref _isLoadingGroups, value, "IsLoadingGroups");
            }
        }
        public ArcGISPortalGroup SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                // Returns early when SetProperty reports no change, so reselecting the same group
                // does not run the search again.
                if (!SetProperty(ref _selectedGroup, value, "SelectedGroup"))
                    return;
                Items = null;
                NoItemsInfo = null;
                // A null selection only clears the list; no search is made.
                if (_selectedGroup == null)
                    return;
                GetGroupItems(_selectedGroup.Id);
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Called from Activate without being awaited. Selecting the first group at the end sets
        /// off that group's item search.
        /// </summary>
        private async void Initialize()
        {
            HasNoGroups = false;
            IsLoadingGroups = true;
            Groups = null;
            var groups = new List<ArcGISPortalGroup>();
            IEnumerable<ArcGISPortalGroup> g = await Portal.Instance.CurrentUser.GetGroupsAsync();
            // A null result is kept as an empty list, so HasNoGroups becomes true.
            if (g != null)
                groups = new List<ArcGISPortalGroup>(g.OrderBy(g1 => g1.Title));
            Groups = groups;
            NotifyPropertyChanged(() => Groups);
            HasNoGroups = (groups.Count == 0);
            IsLoadingGroups = false;
            SelectedGroup = groups.Count == 0 ? null : groups[0];
        }
        private async void GetGroupItems(String groupId)
        {
            // Captured before the await. For example, selecting A (version 1) and then B (version
            // 2) makes A's later reply return at the check below.
            var version = ++_groupSearchVersion;
            try
            {
                IsBusy = true;
                var query = String.Format("group:{0}", groupId);
                SearchResultInfo<ArcGISPortalItem> result = await Portal.Instance.SearchItemsTaskAsync(
                    ItemTypes, query, QuerySortField.Name, QuerySortOrder.Asc, CMaxItems, 1);
                if (version != _groupSearchVersion)
                    return;
                IEnumerable<ArcGISPortalItem> items = result == null ? null : result.Results;
                SetItems(items, false);
                // Counts returned feature layer collections tagged V2, which are subtracted from
                // the total before deciding whether to offer more. For example, TotalCount 150
                // with 3 such items gives 147, and a more entry is added only if 147 exceeds
                // Items.Count.
                var v2Items = items == null ? 0 : items.Where(item => item.Type == ItemType.FeatureLayerCollection && item.TypeKeywords.Contains("V2")).Count();
                var v2Left = (result != null) ? result.TotalCount - v2Items : 0;
                if (Items != null && v2Left > Items.Count)
                {
                    // Continues from result.NextStart with the same query, sort and page size, and
                    // builds its entries through CreateItems.
                    var moreItems = new MoreItemsViewModel(Items, query, ItemTypes, QuerySortField.Name,
                        QuerySortOrder.Asc, CMaxItems, result.NextStart, CreateItems);
                    Items.Add(moreItems);
                }

            }
            finally
            {
                // Only the latest search clears IsBusy, so an older search finishing does not hide
                // the busy state of a newer one.
                if (version == _groupSearchVersion)
                    IsBusy = false;
            }
        }

        /// <summary>
        /// Wraps each portal item with the dialog owner and keeps only those whose layout is
        /// supported; null input gives an empty list.
        /// </summary>
        private IEnumerable<ItemViewModel> CreateItems(IEnumerable<ArcGISPortalItem> items)
        {
            var itemViewModels = new List<ItemViewModel>();
            if (items == null)
                return itemViewModels;

            foreach (var item in items)
            {
                var cvm = new ItemViewModel(item, Owner);
                if (cvm.Item.IsSupportedLayout)
                    itemViewModels.Add(cvm);
            }
            return itemViewModels;
        }

        public override void OnItemOverviewShowMoreInfo()
        {
            // Passes the selected group's title, or null when no group is selected.
            Owner.ShowItemDetails(SelectedGroup != null ? SelectedGroup.Title : null);
        }

        #endregion
    }
}
