using ESRI.ArcGIS.AppCore.ContentBrowser;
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
}
