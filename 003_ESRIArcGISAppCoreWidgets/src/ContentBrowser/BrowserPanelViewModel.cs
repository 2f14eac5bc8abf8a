/*
 * Base view model for one panel of the content browser dialog. Subclasses pass portal items to
 * SetItems, which wraps each item in an ItemViewModel tied to the owning dialog, can filter the
 * items, and then picks an empty-list message. Choosing an item pushes it into the panel's
 * ItemOverview. The overview's more-info action opens the owner dialog's item details, with the
 * panel Title as the caption. IsBusy and Items both feed NoItemsInfoVisible, so their setters
 * raise change notification for it too.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client.Portal;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    internal abstract class BrowserPanelViewModel : ViewModel
    {
        private bool _isBusy;
        private string _noItemsInfo;
        private ObservableCollection<object> _items;
        private ItemViewModel _selectedItem;
        private ItemOverviewViewModel _itemOverview;
        private bool _itemOverviewVisible;

        /// <summary>
        /// The overview model is created once here, with this panel as its parent, so it exists
        /// before SelectedItem writes into it.
        /// </summary>
        protected BrowserPanelViewModel(ContentBrowserDialogViewModel owner, IList<ItemType> itemTypes)
        {
            Owner = owner;
            ItemTypes = itemTypes;
            ItemOverview = new ItemOverviewViewModel(this);
        }

        public string Title { get; set; }
        protected ContentBrowserDialogViewModel Owner { get; private set; }
        protected IList<ItemType> ItemTypes { get; private set; }

        protected void SetItems(IEnumerable<ArcGISPortalItem> items, bool filterItemType = false)
        {
            // Wraps each portal item in a PortalItemViewModel and defers to the other overload,
            // which enumerates the sequence when it builds the collection.
            SetItems(items.Select(i => new PortalItemViewModel(i)), filterItemType);
        }

        protected void SetItems(IEnumerable<PortalItemViewModel> items, bool filterItemType = false)
        {
            // Clearing Items and the message first means a null input leaves the panel with no
            // collection rather than the previous results.
            Items = null;

            NoItemsInfo = null;

            if (items != null)
            {
                // Two independent filters apply: filterItemType keeps only items whose Type is in
                // ItemTypes, and a first item type of Web_Mapping_Application also drops items
                // whose IsSupportedLayout is false. For example, with ItemTypes [Web_Map] and
                // filtering on, items typed Web_Map, Feature_Service and Web_Map yield two
                // ItemViewModels.
                if (filterItemType)
                {
                    if (ItemTypes.FirstOrDefault() == ItemType.Web_Mapping_Application)
                    {
                        Items = new ObservableCollection<object>(items.Where
                            (item => ItemTypes.Contains(item.Type) && item.IsSupportedLayout).Select
                            (item => new ItemViewModel(item, Owner)));
                    }
                    else
                    {
                        Items = new ObservableCollection<object>(items.Where
                            (item => ItemTypes.Contains(item.Type)).Select
                            (item => new ItemViewModel(item, Owner)));
                    }
                }
                else
                {
                    if (ItemTypes.FirstOrDefault() == ItemType.Web_Mapping_Application)
                    {
                        Items = new ObservableCollection<object>(items.Where
                            (item => item.IsSupportedLayout).Select
                            (item => new ItemViewModel(item, Owner)));
                    }
                    else
                    {
                        Items = new ObservableCollection<object>(items.Select
                            (item => new ItemViewModel(item, Owner)));
                    }               
                }
            }
            // Runs after Items is set, because the message depends on whether the new collection
            // is empty.
            UpdateNoItemsInfo();
        }

        private void UpdateNoItemsInfo()
        {
            // A message is set only for a non-null but empty collection; a null Items clears it.
            if (Items == null || Items.Count > 0)
            {
                NoItemsInfo = null;
                return;
            }

            // The message is chosen by the first item type only; types without a case here, such
            // as Add_inApplication, get no message.
            switch (ItemTypes.FirstOrDefault())
            {
                case ItemType.Web_Map:
                    NoItemsInfo = StringResources.NoMaps;
                    break;
                case ItemType.Web_Mapping_Application:
                    NoItemsInfo = StringResources.NoOperationViews;
                    break;
                case ItemType.Geocoding_Service:
                case ItemType.Network_Analysis_Service:
                case ItemType.Geoprocessing_Service:
                case ItemType.Geometry_Service:
                case ItemType.Feature_Service:
                    NoItemsInfo = StringResources.NoLayers;
                    break;
                case ItemType.Operation_View:
                    NoItemsInfo = StringResources.NoAddIns;
                    break;
                default:
                    NoItemsInfo = null;
                    break;
            }
        }

        public ObservableCollection<object> Items
        {
            get
            {
                return _items;
            }
            protected set
            {
                SetProperty(ref _items, value);
                // NoItemsInfoVisible has no backing field, so its change is raised whenever one of
                // its inputs changes.
                NotifyPropertyChanged(() => NoItemsInfoVisible);
            }
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            protected set
            {
                SetProperty(ref _isBusy, value);
                NotifyPropertyChanged(() => NoItemsInfoVisible);
            }
        }

        public string NoItemsInfo
        {
            get
            {
                return _noItemsInfo;
            }
            protected set
            {
                SetProperty(ref _noItemsInfo, value);
            }
        }

        public bool NoItemsInfoVisible
        {
            get
            {
                // True while not loading and the panel has no collection or an empty one, which
                // includes a null Items even though NoItemsInfo is then null.
                return !IsBusy && (Items == null || Items.Count == 0);
            }
        }

        public ItemViewModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // The overview is updated only when SetProperty reports that the selection
                // actually changed.
                if (SetProperty(ref _selectedItem, value))
                {
                    ItemOverview.Item = value;
                }
            }
        }

        public ItemOverviewViewModel ItemOverview
        {
            get
            {
                return _itemOverview;
            }
            protected set
            {
                SetProperty(ref _itemOverview, value);
            }
        }

        public bool ItemOverviewVisible
        {
            get
            {
                return _itemOverviewVisible;
            }
            set
            {
                SetProperty(ref _itemOverviewVisible, value);
            }
        }

        public virtual void ShowItemOverview(ItemViewModel item)
        {
            // Selecting first makes the overview hold this item before it becomes visible; hiding
            // later leaves the selection in place.
            SelectedItem = item;
            ItemOverviewVisible = true;
        }

        public virtual void HideItemOverview()
        {
            ItemOverviewVisible = false;
        }

        public virtual void OnItemOverviewShowMoreInfo()
        {
            // The panel's Title becomes the caption the dialog shows for leaving item details.
            Owner.ShowItemDetails(Title);
        }

        public void OnItemOverviewClose()
        {
            // Routes through the virtual HideItemOverview so subclass overrides also run when the
            // overview is closed.
            HideItemOverview();
        }
    }
}
