/*
 * A WPF dialog window that hands its search, clear-search and hide-details button clicks to a view
 * model read from DataContext, and keeps no state of its own.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    internal partial class ContentBrowserDialogView : Window
	{
        public ContentBrowserDialogView()
        {
            this.InitializeComponent();
        }

        private ContentBrowserDialogViewModel ViewModel
        {
            // This is a direct cast, so DataContext must already hold this view model type before
            // any button is clicked.
            get { return (ContentBrowserDialogViewModel)DataContext; }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Search();
        }

        private void ClearSearchButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ClearSearchResults();
        }

        private void HideItemDetailsButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.HideItemDetails();
        }
	}
}
