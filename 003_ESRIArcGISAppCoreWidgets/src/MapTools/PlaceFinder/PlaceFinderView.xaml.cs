/*
 * Forwards clicks, key presses and list selection to the PlaceFinderViewModel in DataContext and
 * keeps no state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.PlaceFinder
{
    internal partial class PlaceFinderView : UserControl
    {
        public PlaceFinderView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext must hold a PlaceFinderViewModel before any handler runs, because this uses
        /// a direct cast.
        /// </summary>
        private PlaceFinderViewModel ViewModel
        {
            get { return (PlaceFinderViewModel)DataContext; }
        }

        /// <summary>
        /// Event handlers must return void, so the awaited search runs as async void.
        /// </summary>
        private async void Find_Click(object sender, RoutedEventArgs e)
        {
            await ViewModel.FindPlace();
        }

        private async void SearchText_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter starts the same search as the Find button, and other keys are ignored.
            if (e.Key == Key.Enter)
                await ViewModel.FindPlace();
        }

        private void ShowResults_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ShowResults();
        }

        private void Result_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The as-cast gives null when the selection is cleared, so no zoom happens then.
            var result = ResultsListBox.SelectedItem as PlaceFinderResultViewModel;
            if (result != null)
                ViewModel.ZoomTo(result);
        }

        private void ZoomToResults_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ZoomToResults();
        }

        private void ClearResults_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ClearResults();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ClosePopup();
        }
    }
}
