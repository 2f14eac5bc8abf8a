using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    /// <summary>
    /// My content panel: the user's folders, the sort options and the selected folder's items.
    /// </summary>
    internal partial class MyContentView : BrowserPanelView
    {
        public MyContentView()
        {
            InitializeComponent();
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
