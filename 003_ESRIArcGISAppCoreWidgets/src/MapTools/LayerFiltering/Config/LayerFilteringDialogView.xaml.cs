/*
 * Add goes straight to the view model, while Edit and Remove take the query from the clicked
 * button's DataContext and look up its owning collection. The view model's EditQuery and
 * RemoveQuery need both the query and that collection.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.LayerFiltering.Config
{
    internal partial class LayerFilteringDialogView : Window
    {
        public LayerFilteringDialogView()
        {
            InitializeComponent();
        }

        private LayerFilteringDialogViewModel ViewModel
        {
            get { return (LayerFilteringDialogViewModel)DataContext; }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddQuery();
        }

        // The query's button sits in its collection's item, two data contexts up.
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            var query = (QueryViewModel)((FrameworkElement)sender).DataContext;
            ViewModel.EditQuery(FindCollection(query), query);
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            var query = (QueryViewModel)((FrameworkElement)sender).DataContext;
            ViewModel.RemoveQuery(FindCollection(query), query);
        }

        /// <summary>
        /// Tests each collection's Queries with Contains and returns the first that holds the
        /// query, or null when none does. The handlers pass that result on unchanged.
        /// </summary>
        private QueryCollectionViewModel FindCollection(QueryViewModel query)
        {
            foreach (var collection in ViewModel.QueryCollections)
                if (collection.Queries.Contains(query))
                    return collection;
            return null;
        }
    }
}
