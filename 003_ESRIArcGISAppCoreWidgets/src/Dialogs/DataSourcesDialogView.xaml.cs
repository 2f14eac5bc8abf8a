/*
 * Forwards each button click to the same-named method of the DataSourcesDialogViewModel in
 * DataContext, so all behaviour and state live in that view model.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Interaction logic for DataSourcesDialogView.xaml
    /// </summary>
    internal partial class DataSourcesDialogView
    {
        public DataSourcesDialogView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Re-reads and casts DataContext on every call, so a replaced DataContext takes effect at
        /// once. A DataContext of the wrong type fails with InvalidCastException at click time.
        /// </summary>
        private DataSourcesDialogViewModel ViewModel
        {
            get { return (DataSourcesDialogViewModel)DataContext; }
        }

        private void AddServiceItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddServiceItem();
        }

        private void AddServiceUrl_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddServiceUrl();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Delete();
        }

        private void ViewUrl_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ViewUrl();
        }

        private void AddFilter_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddFilter();
        }

        private void EditFilter_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.EditFilter();
        }

        private void RemoveFilter_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.RemoveFilter();
        }
    }
}
