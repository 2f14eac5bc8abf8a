using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    /// <summary>
    /// My content panel: the user's folders, the sort options and the selected folder's items.
    /// </summary>
    internal partial class MyContentView : UserControl
    {
        public MyContentView()
        {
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

        // The view shows the selected option; choosing another one reloads the items in its order.
        private void SortOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = (MyContentViewModel)DataContext;
            var option = ((ComboBox)sender).SelectedItem as MyContentViewModel.SortOrderOption;
            if (option != null && option != viewModel.SelectedSortOption)
                viewModel.SetSortOption(option);
        }
    }
}
