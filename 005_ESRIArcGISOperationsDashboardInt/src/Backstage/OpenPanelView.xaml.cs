/*
 * Code-behind for the start screen: each handler forwards a click or double-click to the
 * OpenPanelViewModel held in DataContext. The open and details actions work on the selected
 * PortalItemViewModel and do nothing when nothing is selected or the selection is another type.
 * The filter, paging and close-details buttons call the view model with no argument.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ESRI.ArcGIS.AppCore.ContentBrowser;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    /// <summary>
    /// The start screen: the organisation's operation views and the recent ones; double-click or
    /// Open opens the selected view.
    /// </summary>
    internal partial class OpenPanelView : UserControl
    {
        public OpenPanelView()
        {
            InitializeComponent();
        }

        private OpenPanelViewModel ViewModel
        {
            // The DataContext is cast again on every use, so a DataContext that is not an
            // OpenPanelViewModel throws InvalidCastException when a handler runs.
            get { return (OpenPanelViewModel)DataContext; }
        }

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Reads the selection from the sender, not from ItemsListBox, so it serves whichever
            // list box raised the double-click.
            var item = ((ListBox)sender).SelectedItem as PortalItemViewModel;
            if (item != null)
                ViewModel.Open(item);
        }

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            var item = ItemsListBox.SelectedItem as PortalItemViewModel;
            if (item != null)
                ViewModel.Open(item);
        }

        private void DetailsButton_Click(object sender, RoutedEventArgs e)
        {
            var item = ItemsListBox.SelectedItem as PortalItemViewModel;
            if (item != null)
                ViewModel.ShowDetails(item);
        }

        private void ClearFilterButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ClearFilterText();
        }

        private void PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.PreviousItem();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.NextItem();
        }

        private void CloseDetailsButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.CloseDetails();
        }
    }
}
