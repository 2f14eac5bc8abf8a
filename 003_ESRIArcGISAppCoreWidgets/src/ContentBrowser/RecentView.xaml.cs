using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    internal partial class RecentView : UserControl
    {
      
        public RecentView()
        {
            // Named elements like ItemOverviewTransform stay null until this loads the markup.
            InitializeComponent();
        }

        private BrowserPanelViewModel ViewModel
        {
            get { return (BrowserPanelViewModel)DataContext; }
        }

        // A double-click chooses the item and closes the browser.
        private void ItemsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = ((ListBox)sender).SelectedItem as ItemViewModel;
            if (item != null)
                item.Open();
        }

        private void OverviewButton_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.SelectedItem != null)
                ViewModel.ShowItemOverview(ViewModel.SelectedItem);
        }
    }
}
