/*
 * Backs the panel for browsing and opening operation views. It searches the portal for the
 * organization's operation views and keeps those with a supported layout in a collection view,
 * which the user can filter by title and sort by a chosen option. It also loads the shared
 * "RecentOperationViews" list. ActiveItem is kept in step with the view's current item, so next
 * and previous stepping, the details pane and selection all work on the same position. Opening an
 * item records it as recent and passes it to the main view model.
 */
using ESRI.ArcGIS.AppCore.Controls;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    class OpenPanelViewModel : ViewModel
    {
        private ICollectionView _items;
        private PortalItemViewModel _activeItem;
        private PortalItemDetailsViewModel _activeItemDetails;
        private TransitionType _transition;
        private System.Collections.ObjectModel.ReadOnlyCollection<PortalItemViewModel> _recentViews;
        private string _filterText;
        private List<SortOption> _sortOptions;
        private SortOption _currentSort;
        private bool _isShowingDetails;

        /// <summary>
        /// Both loaders are async void and return at their first await, so the constructor finishes
        /// before Items and RecentViews are set; those properties raise change notifications when
        /// the loads complete.
        /// </summary>
        public OpenPanelViewModel()
        {
            GetFeaturedItems();
            InitRecentItems();

            var sortOptions = new List<SortOption>();
            sortOptions.Add(new SortOption(StringResources.Modified, 
                "ModificationDate", ListSortDirection.Descending));
            sortOptions.Add(new SortOption(StringResources.TitleAZ, 
                "Title", ListSortDirection.Ascending));
            sortOptions.Add(new SortOption(StringResources.TitleZA,
                "Title", ListSortDirection.Descending));
            SortOptions = sortOptions;
            // The default sort is newest modification first; CurrentSort's setter only applies it
            // to Items when Items already exists.
            CurrentSort = SortOptions[0];
        }

        private async void GetFeaturedItems()
        {
            // get featured operation views 
            string query = "orgid:" + Portal.Instance.ArcGISPortalInfo.Id;
            // Requests one page: up to 1000 results starting at position 1, newest modified first,
            // limited to the current portal's organization id.
            var itemResult = await Portal.Instance.SearchItemsTaskAsync(ItemType.OperationView,
                query, QuerySortField.ModificationDate, QuerySortOrder.Descending, 1000, 1);

            IEnumerable<PortalItemViewModel> list;
            // A null result or a null Results list gives an empty view rather than a null Items.
            if (itemResult != null && itemResult.Results != null)
            {
                list = itemResult.Results.Select(f => new PortalItemViewModel(f));
            }
            else
            {
                list = Enumerable.Empty<PortalItemViewModel>();
            }
            list = list.Where(item => item.IsSupportedLayout);
            // The view wraps the filtered sequence, so items without a supported layout never
            // appear, whatever filter or sort is applied.
            Items = CollectionViewSource.GetDefaultView(list);
        }

        private async void InitRecentItems()
        {
            // Uses the same key as Open, so items opened here show up in this list.
            var recent = RecentItems.InstanceFor("RecentOperationViews");
            await recent.LoadItems(false);
            this.RecentViews = recent.Items;
        }

        public PortalItemViewModel ActiveItem
        {
            get
            {
                return _activeItem;
            }
            set
            {
                // The follow-up runs only when SetProperty reports a change, so assigning the same
                // item again keeps the existing details view model.
                if (SetProperty(ref _activeItem, value, "ActiveItem"))
                {
                    // Update the collection view's current item
                    // in case the active item was set programmatically instead of using the 
                    // grid's normal change selection event handling
                    if (Items != null && _activeItem != null)
                    {
                        Items.MoveCurrentTo(_activeItem);
                    }
                    // Each new active item gets a fresh details view model linked back to this
                    // panel; null clears the details.
                    ActiveItemDetails = (_activeItem == null)? null : new PortalItemDetailsViewModel(this, _activeItem);
                }
            }
        }

        public bool IsShowingDetails
        {
            get { return _isShowingDetails; }
            set { SetProperty(ref _isShowingDetails, value, "IsShowingDetails"); }
        }

        public PortalItemDetailsViewModel ActiveItemDetails
        {
            get
            {
                return _activeItemDetails;
            }
            set
            {
                SetProperty(ref _activeItemDetails, value, "ActiveItemDetails");
            }
        }

        public TransitionType ItemTransition
        {
            get { return _transition; }
            set
            {
                SetProperty(ref _transition, value, "ItemTransition");
            }
        }

        public ICollectionView Items
        {
            get
            {
                return _items;
            }
            set
            {
                SetProperty(ref _items, value, "Items");
            }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<PortalItemViewModel> RecentViews
        {
            get
            {
                return _recentViews;
            }
            set
            {
                SetProperty(ref _recentViews, value, "RecentViews");
            }
        }

        public void ClearFilterText()
        {
            // With null text, the filter lambda passes every item.
            FilterText = null;
        }

        public string FilterText
        { 
            get
            {
                return _filterText;
            }
            set
            {
                if (SetProperty(ref _filterText, value, "FilterText"))
                {
                    if (Items != null)
                    {
                        // The lambda reads FilterText each time it runs and compares lower-cased
                        // text, so matching ignores case: the filter "fire" keeps a title such as
                        // "Wildfire Ops". Assigning Filter makes the view re-evaluate its items.
                        Items.Filter = o =>
                        {
                            if (String.IsNullOrEmpty(FilterText))
                            {
                                return true;
                            }
                            var item = o as PortalItemViewModel;
                            return item.Title.ToLower().Contains(this.FilterText.ToLower());
                        };
                    }
                }
            }
        }

        public void ShowDetails(PortalItemViewModel item)
        {
            ActiveItem = item;
            IsShowingDetails = true;
        }

        public void CloseDetails()
        {
            ActiveItem = null;
            IsShowingDetails = false;
            // Resetting the transition stops the next opened details view from sliding in.
            ItemTransition = TransitionType.None;
        }

        public void NextItem()
        {
            // The slide direction is set before ActiveItem changes so the new details appear with
            // that transition.
            ItemTransition = TransitionType.SlideLeft;
            // Stepping wraps around: with three items and the last one current, MoveCurrentToNext
            // fails and the first item becomes current.
            if (!Items.MoveCurrentToNext())
            {
                Items.MoveCurrentToFirst();
            }
            ActiveItem = Items.CurrentItem as PortalItemViewModel;
        }

        public void PreviousItem()
        {
            ItemTransition = TransitionType.SlideRight;
            if (!Items.MoveCurrentToPrevious())
            {
                // Wraps the other way, from the first item to the last.
                Items.MoveCurrentToLast();
            }
            ActiveItem = Items.CurrentItem as PortalItemViewModel;
        }

        public async void Open(PortalItemViewModel item)
        {
            // Clearing ActiveItem also clears ActiveItemDetails before the view is opened.
            ActiveItem = null;
            RecentItems.InstanceFor("RecentOperationViews").MakeRecent(item);

            await MainViewModel.Instance.OpenOperationView(item.Item);
        }

        public List<SortOption> SortOptions 
        { 
            get
            {
                return _sortOptions;
            }
            set
            {
                SetProperty(ref _sortOptions, value, "SortOptions");
            }
        }

        public SortOption CurrentSort 
        { 
            get
            {
                return _currentSort;
            }
            set
            {
                if (SetProperty(ref _currentSort, value, "CurrentSort"))
                {
                    if(Items != null)
                    {
                        // Clearing first leaves exactly one sort description, so options replace
                        // each other instead of stacking.
                        Items.SortDescriptions.Clear();
                        Items.SortDescriptions.Add(_currentSort.SortDescription);
                    }
                }
            }
        }

        /// <summary>
        /// Pairs a display label with a sort on the named item property, in the given direction.
        /// </summary>
        public class SortOption
        {
            public SortOption(string label, string property, ListSortDirection sortDirection)
            {
                Label = label;
                SortDescription = new SortDescription(property, sortDirection);
            }

            public string Label
            {
                get;
                set;
            }

            public SortDescription SortDescription
            {
                get;
                set;
            }

        }
    }
}
