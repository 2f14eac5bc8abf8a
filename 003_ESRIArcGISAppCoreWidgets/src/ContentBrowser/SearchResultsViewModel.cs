/*
 * Runs portal item searches for a content-browser panel and exposes the results, a summary line,
 * and selectable filter and sort choices. ExecuteSearch records the text and builds the filter
 * list on first use. GetItems then queries the portal with the text plus the selected filter's
 * query and the selected sort, loading one page of at most 100 items. It appends a "more" entry
 * when the reported total exceeds what is listed. SetFilterOption and SetSortOption change the
 * choice and rerun the last search; the selection setters keep each option's IsSelected flag in
 * step with the current choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client.Portal;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    internal class SearchResultsViewModel : BrowserPanelViewModel
    {
        private const int _cMaxItems = 100;        // Maximum number of items returned by ExecuteSearch
        private string _resultDescription;
        private string _searchString;
        /// <summary>
        /// Incremented by every GetItems call; a call whose captured value no longer matches after
        /// its await belongs to a superseded search.
        /// </summary>
        private int _searchVersion;
        private FilterOption[] _filterOptions;
        private FilterOption _selectedFilter;
        private SortOrderOption _selectedSortOption;

        public SearchResultsViewModel(ContentBrowserDialogViewModel owner, IList<ItemType> types)
            : base(owner, types)
        {
            Title = Resources.Localization.StringResources.SearchPanelTitle;
            // Running this in the constructor means SelectedSortOption is set before any search
            // reads it.
            InitSortOptions();
        }

        public string ResultDescription
        {
            get { return _resultDescription; }
            private set { SetProperty(ref _resultDescription, value); }
        }

        public FilterOption[] FilterOptions
        {
            get { return _filterOptions; }
            private set { SetProperty(ref _filterOptions, value); }
        }

        public FilterOption SelectedFilter
        {
            get { return _selectedFilter; }
            private set 
            {
                // The previous option is cleared before the new one is stored, so this setter
                // leaves the flag on the current choice alone.
                if (_selectedFilter != null)
                {
                    _selectedFilter.IsSelected = false;
                }

                SetProperty(ref _selectedFilter, value);

                if (_selectedFilter != null)
                {
                    _selectedFilter.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Sets the current search scope to the given filter option and executes search.
        /// </summary>
        public void SetFilterOption(FilterOption filterOption)
        {
            // Reruns the search with the last text under the new scope.
            SelectedFilter = filterOption;
            ExecuteSearch(_searchString);
        }

        public SortOrderOption[] SortOptions { get; private set; }
        /// <summary>
        /// Unlike SelectedFilter this setter is public; it updates the selection flags but does not
        /// rerun the search, which SetSortOption does.
        /// </summary>
        public SortOrderOption SelectedSortOption
        {
            get { return _selectedSortOption; }
            set 
            {
                if (_selectedSortOption != null)
                {
                    _selectedSortOption.IsSelected = false;
                }

                SetProperty(ref _selectedSortOption, value);

                if (_selectedSortOption != null)
                {
                    _selectedSortOption.IsSelected = true;
                }
            }
        }

        public void SetSortOption(SortOrderOption sortOption)
        {
            SelectedSortOption = sortOption;
            ExecuteSearch(_searchString);
        }

        /// <summary>
        /// async void, so callers cannot await the search; results arrive through the bound
        /// properties.
        /// </summary>
        internal async void ExecuteSearch(string searchText)
        {
            _searchString = searchText;

            // The filter list is built lazily on the first search, because GetItems reads
            // SelectedFilter.FilterQuery and only InitFilterOptions sets SelectedFilter.
            if (null == FilterOptions)
            {
                await InitFilterOptions();
            }

            GetItems();
        }

        private async void GetItems()
        {
            // A newer search drops the result of an earlier one that is still pending.
            var version = ++_searchVersion;
            // Previous results are cleared up front, so empty search text leaves the panel empty
            // without a portal call.
            IsBusy = false;
            ResultDescription = null;
            Items = null;
            NoItemsInfo = null;

            IEnumerable<ArcGISPortalItem> items = null;
            SearchResultInfo<ArcGISPortalItem> pageInfo = null;
            string searchCriteria = null;

            if (!string.IsNullOrEmpty(_searchString))
            {
                IsBusy = true;
                // Filter queries start with " AND", so text roads under the My content filter
                // becomes "roads AND owner:" followed by the user name; the All filter adds
                // nothing.
                searchCriteria = _searchString + SelectedFilter.FilterQuery;

                // Requests the first page (start 1) of up to 100 items with the selected sort
                // field and direction.
                pageInfo = await Portal.SearchItemsTaskAsync(Portal.Instance, ItemTypes, searchCriteria,
                                                                               SelectedSortOption.SortOption, SelectedSortOption.SortOrder,
                                                                               _cMaxItems, 1);
                if (version != _searchVersion)
                    return;
                items = pageInfo == null ? null : pageInfo.Results;
                // Reached only by the current search; a dropped result returns above and leaves
                // IsBusy to the newer one.
                IsBusy = false;
            }

            SetItems(items, false);

            // determine number of unsupported items
            int unsupportedApps = items == null ? 0 : items.Where(item => (item.Type == ItemType.WebOperationView && item.TypeKeywords.Contains("V2"))).Count();
            // Example: a reported total of 250 with 3 such items in the returned page gives 247.
            int totalCount = pageInfo == null ? 0 : pageInfo.TotalCount - unsupportedApps;
            UpdateResultDescription(totalCount);

            // to the list of items add "more" item if there are more items to be loaded
            if (null != Items && totalCount > Items.Count)
            {
                // The more entry carries the query, sort, page size and next start position so it
                // can fetch the following page itself, with CreateItems turning those results into
                // item view models.
                var moreItem = new MoreItemsViewModel(
                    Items,
                    searchCriteria,
                    ItemTypes,
                    SelectedSortOption.SortOption,
                    SelectedSortOption.SortOrder,
                    _cMaxItems,
                    pageInfo.NextStart,
                    CreateItems);

                Items.Add(moreItem);
            }
        }

        /// <summary>
        /// Wraps portal items in view models and keeps only those whose Item.IsSupportedLayout is
        /// true; null input yields an empty list.
        /// </summary>
        private IEnumerable<ItemViewModel> CreateItems(IEnumerable<ArcGISPortalItem> items)
        {
            var itemViewModels = new List<ItemViewModel>();
            if (items == null)
                return itemViewModels;

            foreach (var item in items)
            {
                var itemModel = new ItemViewModel(item, Owner);

                if (itemModel.Item.IsSupportedLayout)
                    itemViewModels.Add(itemModel);
            }

            return itemViewModels;
        }

        /// <summary>
        /// The wording depends on the first requested item type. The singular form is picked when
        /// exactly one item is listed, judged by the listed count rather than the total; the
        /// template receives the search text as {0} and the total as {1}.
        /// </summary>
        private void UpdateResultDescription(int totalItemCount)
        {
            string resultDescriptionTemplate = null;

            switch (ItemTypes.FirstOrDefault())
            {
                case ItemType.WebMap:
                    resultDescriptionTemplate = (Items.Count == 1)
                                                    ? StringResources.OneMapResult
                                                    : StringResources.NumberOfMapResults;
                    break;

                case ItemType.WebOperationView:
                    resultDescriptionTemplate = (Items.Count == 1)
                                                    ? StringResources.OneOperationViewResult
                                                    : StringResources.NumberOfOperationViewResults;
                    break;

                case ItemType.FeatureService:
                case ItemType.TileService:
                case ItemType.ArcGISServiceWms:
                case ItemType.ImageService:
                case ItemType.WebApplicationService:
                    resultDescriptionTemplate = (Items.Count == 1)
                                                    ? StringResources.OneLayerResult
                                                    : StringResources.NumberOfLayersResults;
                    break;

                case ItemType.WebMappingApplication:
                    resultDescriptionTemplate = (Items.Count == 1)
                                                    ? StringResources.OneAddInResult
                                                    : StringResources.NumberOfAddInResults;
                    break;

            }
            // For any other item type no template is chosen, and ResultDescription stays null from
            // the reset in GetItems.
            if (string.IsNullOrEmpty(resultDescriptionTemplate))
                return;

            ResultDescription = string.Format(resultDescriptionTemplate, _searchString, totalItemCount);
        }

        /// <summary>
        /// Options are built in display order: all results, my content, my groups (only with at
        /// least one group), my organization (only for an organizational user on a multi-tenant
        /// portal), then one option per group.
        /// </summary>
        private async Task InitFilterOptions()
        {
            List<FilterOption> filterOptions = new List<FilterOption>();
            filterOptions.Add(new FilterOption(StringResources.AllResults, "", false));
            filterOptions.Add(new FilterOption(StringResources.ResultsFromMyContent, " AND owner:" + Portal.Instance.CurrentUser.UserName, false));

            var groups = await Portal.GetGroupsAsync(Portal.Instance.CurrentUser);
            if (groups != null && groups.Any())
            {
                // For groups A and B the fold gives " AND (group:A OR group:B OR ", which becomes
                // " AND (group:A OR group:B)" after the trim and closing bracket below.
                string groupsPart = groups.Aggregate(" AND (", (current, group) => current + "group:" + group.Id + " OR ");
                // Only a non-empty group list reaches here, so the trailing " OR " is always
                // present.
                groupsPart = groupsPart.Remove(groupsPart.Length - " OR ".Length);
                groupsPart += ")";
                filterOptions.Add(new FilterOption(StringResources.ResultsFromMyGroups, groupsPart, false));
            }

            FilterOption orgFilter = null;
            if (Portal.IsOrganizationalUser(Portal.Instance.ArcGISPortalInfo) && Portal.Instance.ArcGISPortalInfo.PortalMode == PortalMode.MultiTenant)
            {
                var nameText = string.Format(StringResources.ResultsFromMyOrganization, Portal.Instance.ArcGISPortalInfo.Name);
                orgFilter = new FilterOption(nameText, " AND (orgid:" + Portal.Instance.ArcGISPortalInfo.Id + ")", false);
                filterOptions.Add(orgFilter);
            }

            if (groups != null)
            {
                // Only the first per-group option gets IsFirstGroupFilter set to true.
                bool isFirstGroupFilter = true;
                foreach (var group in groups)
                {
                    filterOptions.Add(new FilterOption(group.Title, " AND group:" + group.Id, isFirstGroupFilter));
                    isFirstGroupFilter = false;
                }
            }

            FilterOptions = filterOptions.ToArray();
            // The organization filter is the default when it exists; otherwise it is the first
            // entry, all results, whose query is empty.
            SelectedFilter = orgFilter ?? FilterOptions[0];
        }

        /// <summary>
        /// Seven fixed options, all descending except Title A-Z; most relevant, which sorts on no
        /// field, is the default.
        /// </summary>
        private void InitSortOptions()
        {
            List<SortOrderOption> sortOptions = new List<SortOrderOption>
                                             {
                                                 new SortOrderOption(StringResources.MostRelevant, QuerySortField.none, QuerySortOrder.desc),
                                                 new SortOrderOption(StringResources.MostPopular, QuerySortField.numViews, QuerySortOrder.desc),
                                                 new SortOrderOption(StringResources.HighestRated, QuerySortField.avgRating, QuerySortOrder.desc),
                                                 new SortOrderOption(StringResources.MostRecentlyAdded, QuerySortField.modified, QuerySortOrder.desc),
                                                 new SortOrderOption(StringResources.TitleAZ, QuerySortField.title, QuerySortOrder.asc),
                                                 new SortOrderOption(StringResources.TitleZA, QuerySortField.title, QuerySortOrder.desc),
                                                 new SortOrderOption(StringResources.MostComments, QuerySortField.numComments, QuerySortOrder.desc)
                                             };
            SortOptions = sortOptions.ToArray();
            SelectedSortOption = SortOptions[0];
        }
    }

    /// <summary>
    /// A search scope: a caption plus a query fragment appended to the search text, with IsSelected
    /// driven by SearchResultsViewModel.SelectedFilter.
    /// </summary>
    internal class FilterOption : Observable
    {
        public FilterOption(string filterOptionString, string filterQuery, bool isFirstGroupFilter)
        {
            Caption = filterOptionString;
            FilterQuery = filterQuery;
            IsFirstGroupFilter = isFirstGroupFilter;
        }

        public string Caption { get; private set; }
        public string FilterQuery { get; private set; }
        public bool IsFirstGroupFilter { get; private set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            internal set { SetProperty(ref _isSelected, value); }
        }
    }

    /// <summary>
    /// A sort choice pairing a portal sort field with a direction, descending unless given;
    /// IsSelected follows SearchResultsViewModel.SelectedSortOption.
    /// </summary>
    internal class SortOrderOption : Observable
    {
        public SortOrderOption(string caption, QuerySortField sortOption, QuerySortOrder sortOrder = QuerySortOrder.desc)
        {
            Caption = caption;
            SortOption = sortOption;
            SortOrder = sortOrder;
        }

        public string Caption { get; private set; }
        public QuerySortField SortOption { get; private set; }

        public QuerySortOrder SortOrder { get; private set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            internal set { SetProperty(ref _isSelected, value); }
        }
    }
}
