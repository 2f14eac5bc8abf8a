using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
    /// <summary>
    /// Interaction logic for QueryListView.xaml
    /// </summary>
    internal partial class QueryListView
    {
        public QueryListView()
        {
            InitializeComponent();
        }

        // A chosen query runs (or first asks for its parameters).
        private void Query_Click(object sender, RoutedEventArgs e)
        {
            ((QueryListViewModel)DataContext).Execute((QueryViewModel)((FrameworkElement)sender).DataContext);
        }
    }
}
