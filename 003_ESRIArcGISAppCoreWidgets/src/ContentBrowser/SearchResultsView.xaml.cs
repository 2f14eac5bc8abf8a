/*
 * Code-behind for the search results panel that passes sort and filter choices from its controls
 * to the SearchResultsViewModel held in DataContext. Each handler reads the control's selected
 * item and calls the view model only when that item differs from its current choice.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    internal partial class SearchResultsView : BrowserPanelView
    {
        public SearchResultsView()
        {
            InitializeComponent();
        }

        // The view shows the selected option; choosing another one reloads the items in its order.
        private void SortOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The direct cast requires the DataContext to be a SearchResultsViewModel; any other
            // type throws.
            var viewModel = (SearchResultsViewModel)DataContext;
            var option = ((ComboBox)sender).SelectedItem as SortOrderOption;
            if (option != null && option != viewModel.SelectedSortOption)
                viewModel.SetSortOption(option);
        }

        private void FilterOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = (SearchResultsViewModel)DataContext;
            var option = ((ListBox)sender).SelectedItem as FilterOption;
            // A cleared selection or the current filter leaves the view model untouched.
            if (option != null && option != viewModel.SelectedFilter)
                viewModel.SetFilterOption(option);
        }
    }
}
