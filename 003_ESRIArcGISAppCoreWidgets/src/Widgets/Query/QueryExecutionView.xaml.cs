/*
 * Code-behind of the page shown while a query runs; its cancel button asks the query widget to
 * cancel through the page's view model.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
    /// <summary>
    /// Interaction logic for QueryExecutionView.xaml
    /// </summary>
    internal partial class QueryExecutionView
    {
        public QueryExecutionView()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            ((QueryExecutionViewModel)DataContext).Cancel();
        }
    }
}
