using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    /// <summary>
    /// Base for the views of the browser panels: their item list and Overview button.
    /// </summary>
    internal class BrowserPanelView : UserControl
    {
        private BrowserPanelViewModel ViewModel
        {
            get { return (BrowserPanelViewModel)DataContext; }
        }

        // A double-click chooses the item and closes the browser.
        protected void ItemsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = ((ListBox)sender).SelectedItem as ItemViewModel;
            if (item != null)
                item.Open();
        }

        protected void OverviewButton_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.SelectedItem != null)
                ViewModel.ShowItemOverview(ViewModel.SelectedItem);
        }
    }
}
