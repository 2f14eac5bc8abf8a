/*
 * Code-behind for the query results page: the back, re-run, zoom, select, show and hide clicks are
 * each passed to the QueryResultsViewModel method that the handler names, so the behavior lives in
 * the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
    internal partial class QueryResultsView : IComponentConnector
    {
        public QueryResultsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext is cast on each call, so it must be a QueryResultsViewModel when a button is
        /// clicked. Otherwise the cast throws, and a null DataContext fails when the method is
        /// called.
        /// </summary>
        private QueryResultsViewModel ViewModel
        {
            get { return (QueryResultsViewModel)DataContext; }
        }

        private void GoBack_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.GoBack();
        }

        private void ReExecuteQuery_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ReExecuteQuery();
        }

        private void ZoomToResults_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ZoomToResults();
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Select();
        }

        private void ShowResults_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ShowResults();
        }

        private void HideResults_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.HideResults();
        }
    }
}
