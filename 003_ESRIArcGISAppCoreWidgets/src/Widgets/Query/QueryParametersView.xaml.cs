/*
 * Code-behind for the query parameters page: its back and execute clicks are passed to the
 * QueryParametersViewModel in DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
    internal partial class QueryParametersView : IComponentConnector
    {
        public QueryParametersView()
        {
            InitializeComponent();
        }

        private void GoBack_Click(object sender, RoutedEventArgs e)
        {
            ((QueryParametersViewModel)DataContext).GoBack();
        }

        // Runs the query with the values typed in, once every parameter has one.
        private void ExecuteQuery_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = (QueryParametersViewModel)DataContext;
            // CanExecuteQuery is checked again here, so a click does nothing while any value is
            // empty or has errors.
            if (viewModel.CanExecuteQuery)
                viewModel.ExecuteQuery();
        }
    }
}
