using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client.Portal;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    /// <summary>
    /// A portal item listed in a panel of the content browser.
    /// </summary>
    internal class ItemViewModel : ViewModel
    {
        public ItemViewModel(ArcGISPortalItem item, ContentBrowserDialogViewModel owner)
            : this(new PortalItemViewModel(item), owner)
        {
        }

        public ItemViewModel(PortalItemViewModel item, ContentBrowserDialogViewModel owner)
        {
            Item = item;
            Owner = owner;
        }

        public PortalItemViewModel Item { get; private set; }

        public ContentBrowserDialogViewModel Owner { get; private set; }

        /// <summary>
        /// Chooses this item and closes the browser, as a double click does.
        /// </summary>
        public void Open()
        {
            if (Owner != null)
                Owner.SelectItemAndClose(this);
        }
    }

    /// <summary>
    /// The short description of the selected item that a panel shows beside its list.
    /// </summary>
    internal class ItemOverviewViewModel : ViewModel
    {
        private readonly BrowserPanelViewModel _panel;
        private ItemViewModel _item;

        public ItemOverviewViewModel(BrowserPanelViewModel panel)
        {
            _panel = panel;
        }

        public ItemViewModel Item
        {
            get { return _item; }
            set { SetProperty(ref _item, value, "Item"); }
        }

        public void ShowMoreInfo()
        {
            _panel.OnItemOverviewShowMoreInfo();
        }

        public void Close()
        {
            _panel.OnItemOverviewClose();
        }
    }

    /// <summary>
    /// The last entry of a list that holds one page of a portal search; loading it replaces it
    /// with the next page, followed by a new entry while more remain.
    /// </summary>
    internal class MoreItemsViewModel : ViewModel
    {
        private readonly ObservableCollection<object> _items;
        private readonly string _query;
        private readonly IList<ItemType> _itemTypes;
        private readonly QuerySortField _sortField;
        private readonly QuerySortOrder _sortOrder;
        private readonly int _maxItems;
        private readonly int _nextStart;
        private readonly Func<IEnumerable<ArcGISPortalItem>, IEnumerable<ItemViewModel>> _createItems;
        private bool _isBusy;

        public MoreItemsViewModel(ObservableCollection<object> items, string query, IList<ItemType> itemTypes,
            QuerySortField sortField, QuerySortOrder sortOrder, int maxItems, int nextStart,
            Func<IEnumerable<ArcGISPortalItem>, IEnumerable<ItemViewModel>> createItems)
        {
            _items = items;
            _query = query;
            _itemTypes = itemTypes;
            _sortField = sortField;
            _sortOrder = sortOrder;
            _maxItems = maxItems;
            _nextStart = nextStart;
            _createItems = createItems;
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            private set { SetProperty(ref _isBusy, value, "IsBusy"); }
        }

        public async void LoadMore()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            var page = await Portal.Instance.SearchItemsTaskAsync(_itemTypes, _query, _sortField, _sortOrder, _maxItems, _nextStart);
            IsBusy = false;
            if (page == null)
                return;
            _items.Remove(this);
            foreach (var item in _createItems(page.Results))
                _items.Add(item);
            if (page.NextStart > 0)
                _items.Add(new MoreItemsViewModel(_items, _query, _itemTypes, _sortField, _sortOrder, _maxItems, page.NextStart, _createItems));
        }
    }
}
