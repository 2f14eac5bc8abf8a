/*
 * Dialog view model for browsing portal content of given item types and picking one item. It owns
 * three fixed panels (my content, recent, groups) and a search results panel that is created on
 * first use and is added or removed as searches run and are cleared. It also owns an ItemDetails
 * view that all panels share. The ActivePanel setter moves event subscription, IScreen activation
 * and overview visibility to the new panel, and keeps ItemDetails on that panel's selection. Ok
 * records the chosen item in a recent-items list keyed by the first item type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client.Portal;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    internal class ContentBrowserDialogViewModel : DialogViewModel
    {
        private readonly IList<ItemType> _itemTypes;
        private string _title;
        private string _searchText;
        private BrowserPanelViewModel _activePanel;
        private SearchResultsViewModel _searchPanel;
        /// <summary>
        /// Panel to return to when search results are cleared; it keeps the panel from before the
        /// search panel became active and is not overwritten while searches repeat.
        /// </summary>
        private BrowserPanelViewModel _panelPriorToSearch;
        private string _hideItemDetailsCaption;
        private bool _itemDetailsVisible;

        /// <summary>
        /// Returns false for an empty list, so the constructor rejects an empty list as well as one
        /// whose first type is outside the cases below.
        /// </summary>
        private static bool IsSupportedType(IList<ItemType> types)
        {
            // the first type decides whether the list is supported
            foreach (var t in types)
            {
                switch (t)
                {
                    case ItemType.Web_Map:
                    case ItemType.Web_Mapping_Application:
                    case ItemType.Feature_Service:
                    case ItemType.Geocoding_Service:
                    case ItemType.Operation_View:
                    case ItemType.Geometry_Service:
                    case ItemType.Network_Analysis_Service:
                    case ItemType.Geoprocessing_Service:
                    case ItemType.Add_inApplication:
                        return true;
                    default:
                        return false;
                }
            }
            return false;
        }

        public ContentBrowserDialogViewModel(ItemType type)
            : this(new List<ItemType> { type })
        {
        }

        public ContentBrowserDialogViewModel(IList<ItemType> types)
        {
            // Because the first type passed this check, ItemTypeToString below always gets a type
            // it maps to a non-null recent-list key.
            if (!IsSupportedType(types))
            {
                throw new ArgumentException("Unsupported item type", "type");
            }
            _itemTypes = types;

            RecentItems = RecentItems.InstanceFor(ItemTypeToString(types.FirstOrDefault()));

            // Set up the browser panels
            Panels = new ObservableCollection<BrowserPanelViewModel>();
            // Panel order matters: index 0 must be the my content panel, because ShowFolderContent
            // casts Panels[0] to it and the constructor activates it by default.
            Panels.Add(new MyContentViewModel(this, types));
            Panels.Add(new RecentViewModel(this, types));
            Panels.Add(new GroupsViewModel(this, types));

            // Set up item details
            ItemDetails = new ItemDetailsViewModel(true, false, null);
            // ItemDetails is created before ActivePanel is first set, because the ActivePanel
            // setter writes ItemDetails.Item; its three events each close the details and navigate
            // within this dialog.
            ItemDetails.SearchTag += OnItemDetailsSearchTag;
            ItemDetails.SearchOwner += OnItemDetailsSearchOwner;
            ItemDetails.SearchFolder += OnItemDetailsSearchFolder;

            // Choose My content panel by default
            ActivePanel = Panels[0];            
        }

        /// <summary>
        /// Maps an item type to the key under which recent items are stored; KML shares the feature
        /// service key, Operation_View shares the add-in key, and unlisted types give null.
        /// </summary>
        private string ItemTypeToString(ItemType type)
        {
            switch (type)
            {
                case ItemType.Web_Map:
                    return "RecentMaps";
                case ItemType.Web_Mapping_Application:
                    return "RecentOperationViews";
                case ItemType.Feature_Service:
                case ItemType.KML:
                    return "RecentFeatureServices";
                case ItemType.Geocoding_Service:
                    return "RecentGeocodingServices";
                case ItemType.Operation_View:
                case ItemType.Add_inApplication:
                    return "RecentAddIns";
                case ItemType.Geometry_Service:
                    return "RecentGeometryServices";
                case ItemType.Network_Analysis_Service:
                    return "RecentNetworkAnalysisServices";
                case ItemType.Geoprocessing_Service:
                    return "RecentGeoprocessingServices";
                default:
                    return null;
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                SetProperty(ref _title, value, () => Title);
            }
        }

        public RecentItems RecentItems { get; private set; }
        public ObservableCollection<BrowserPanelViewModel> Panels { get; private set; }

        public BrowserPanelViewModel ActivePanel
        {
            get
            {
                return _activePanel;
            }
            set
            {
                // Carries the outgoing panel's overview visibility to the incoming one so an open
                // or closed overview stays that way across panel switches; on the first assignment
                // there is no outgoing panel and the new panel keeps its own value.
                bool? itemOverviewVisible = null;

                if (_activePanel != null)
                {
                    // Deactivate any IScreen based panels
                    IScreen screen = _activePanel as IScreen;
                    if (screen != null)
                        screen.Deactivate();

                    // Once unsubscribed, selection changes in an inactive panel no longer affect
                    // CanOk or ItemDetails.
                    _activePanel.PropertyChanged -= OnActivePanelPropertyChanged;
                    itemOverviewVisible = _activePanel.ItemOverviewVisible;
                }

                SetProperty(ref _activePanel, value, () => ActivePanel);

                if (_activePanel != null)
                {
                    // Activates any IScreen based panels
                    IScreen screen = _activePanel as IScreen;
                    if (screen != null)
                        screen.Activate();

                    _activePanel.PropertyChanged += OnActivePanelPropertyChanged;
                    _activePanel.ItemOverviewVisible = itemOverviewVisible.HasValue ? itemOverviewVisible.Value : _activePanel.ItemOverviewVisible;
                }

                // Item details follow the selection of the now active panel, or clear when no
                // panel is set.
                ItemDetails.Item = ActivePanel != null ? ActivePanel.SelectedItem : null;
            }
        }

        /// <summary>
        /// Unwraps the active panel's selected ItemViewModel to the PortalItemViewModel it holds,
        /// or null when nothing is selected.
        /// </summary>
        public PortalItemViewModel SelectedItem
        {
            get
            {
                if (ActivePanel.SelectedItem == null)
                {
                    return null;
                }

                return ActivePanel.SelectedItem.Item;
            }
        }

        private void OnActivePanelPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyNameIs(() => ActivePanel.SelectedItem))
            {
                // CanOk is computed from ActivePanel.SelectedItem, so its change is raised here
                // for bound views to re-query it.
                NotifyPropertyChanged(()=>CanOk);
                ItemDetails.Item = ActivePanel != null ? ActivePanel.SelectedItem : null;
            }
        }

        public override bool CanOk
        {
            get
            {
                return ActivePanel.SelectedItem != null;
            }
        }

        public override void Ok()
        {
            // The chosen item is recorded as recent before the dialog's own OK handling runs.
            RecentItems.MakeRecent(SelectedItem);

            base.Ok();
        }

        private SearchResultsViewModel SearchPanel
        {
            get
            {
                // Created on first access with the dialog's item types and reused for every later
                // search.
                if (_searchPanel == null)
                {
                    _searchPanel = new SearchResultsViewModel(this, _itemTypes);
                }
                return _searchPanel;
            }
        }

        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                SetProperty(ref _searchText, value);
            }
        }

        public void Search()
        {
            // Null or empty text is ignored, leaving panels and the active panel unchanged.
            if (string.IsNullOrEmpty(SearchText))
            {
                return;
            }

            // The search runs before the panel is added and activated; the Contains check keeps it
            // in Panels only once across repeated searches.
            SearchPanel.ExecuteSearch(SearchText);
            if (!Panels.Contains(SearchPanel))
            {
                Panels.Add(SearchPanel);
            }

            // Only a non-search panel is remembered, so a repeated search does not make the search
            // panel its own return target.
            if (ActivePanel != SearchPanel)
            {
                _panelPriorToSearch = ActivePanel;
            }

            ActivePanel = SearchPanel;
        }

        public void ClearSearchResults()
        {
            // Clearing runs no search: it restores the prior panel only when results are showing,
            // then removes the search panel, which the lazy getter creates if no search has run
            // yet.
            SearchText = "";

            if (_panelPriorToSearch != null && ActivePanel == SearchPanel)
            {
                ActivePanel = _panelPriorToSearch;
            }

            if (Panels.Contains(SearchPanel))
            {
                Panels.Remove(SearchPanel);
            }
        }


        public void SearchOwner(string owner)
        {
            // A null or empty owner still yields the non-empty text owner:, so Search proceeds.
            SearchText = "owner:" + owner;
            Search();
        }

        public void SearchTag(string tag)
        {
            SearchText = QuoteTagIfNeeded(tag);
            Search();
        }


        /// <summary>
        /// Switches to 'My content' panel (if it exists) and selects the specified folder
        /// </summary>
        public void ShowFolderContent(ArcGISPortalFolder folder)
        {
            // Falls back to the first folder when no folder matches the requested Id, and to a
            // null selection when there are no folders; the panel is activated only after its
            // folder is set.
            var myContentPanel = Panels[0] as MyContentViewModel;
            PortalFolderViewModel folderItem = null;

            // find corresponding folder among My content folders
            if (myContentPanel.Folders != null)
            {
                foreach (var f in myContentPanel.Folders)
                {
                    if (f.Id == folder.Id)
                    {
                        folderItem = f;
                        break;
                    }
                }
            }
            if (folderItem == null && myContentPanel.Folders != null && myContentPanel.Folders.Count > 0)
            {
                folderItem = myContentPanel.Folders[0];
            }

            myContentPanel.SelectedFolder = folderItem;
            ActivePanel = myContentPanel;
        }

        /// <summary>
        /// Returns quoted version of the specified tag if it contains spaces and the tag itself if it
        /// does not contain spaces
        /// </summary>
        private string QuoteTagIfNeeded(string tag)
        {
            // only quote tag if it has spaces and is not quoted already
            if (!string.IsNullOrEmpty(tag) && tag.Contains(" "))
            {
                // For example, the tag new york gains surrounding double quotes, a tag already
                // quoted at both ends is returned as is, and one that opens but does not close
                // with a quote is wrapped again.
                if (!tag.StartsWith("\"") || !tag.EndsWith("\""))
                    return string.Format("\"{0}\"", tag);
            }
            return tag;
        }

        public void SelectItemAndClose(ItemViewModel item)
        {
            // The item is selected only when it is found among the active panel's items by ==;
            // otherwise CanOk depends on the existing selection, so Ok may still run with the
            // previously selected item.
            foreach (ItemViewModel panelItem in ActivePanel.Items)
            {
                if (panelItem == item)
                {
                    ActivePanel.SelectedItem = item;
                    break;
                }
            }

            if (CanOk)
            {
                Ok();
            }
        }

        public ItemDetailsViewModel ItemDetails { get; private set; }

        public bool ItemDetailsVisible
        {
            get
            {
                return _itemDetailsVisible;
            }
            private set
            {
                SetProperty(ref _itemDetailsVisible, value);
            }
        }

        public string HideItemDetailsCaption
        {
            get
            {
                return _hideItemDetailsCaption;
            }
            private set
            {
                SetProperty(ref _hideItemDetailsCaption, value);
            }
        }

        public void ShowItemDetails(string hideCaption)
        {
            // Panels pass their Title here from OnItemOverviewShowMoreInfo, so the caption names
            // the panel being returned to.
            HideItemDetailsCaption = hideCaption;
            ItemDetailsVisible = true;
        }

        public void HideItemDetails()
        {
            ItemDetailsVisible = false;
        }

        /// <summary>
        /// Handles a folder being requested to display from item details
        /// </summary>
        private void OnItemDetailsSearchFolder(object sender, ArcGISPortalFolder e)
        {
            ItemDetailsVisible = false; // hide item details first
            ShowFolderContent(e);
        }

        /// <summary>
        /// Handles search by owner being requested
        /// </summary>
        private void OnItemDetailsSearchOwner(object sender, string e)
        {
            ItemDetailsVisible = false; // hide item details first
            SearchOwner(e);
        }

        /// <summary>
        /// Handles tag search being requested
        /// </summary>
        private void OnItemDetailsSearchTag(object sender, string e)
        {
            ItemDetailsVisible = false; // hide item details first
            SearchTag(e);
        }
    }
}
