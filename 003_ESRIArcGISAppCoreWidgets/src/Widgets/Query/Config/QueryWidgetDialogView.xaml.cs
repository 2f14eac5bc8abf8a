/*
 * Code-behind for the query widget configuration dialog: each toolbar button click is passed to
 * the matching method of the QueryWidgetDialogViewModel in DataContext, and the list editing rules
 * live in that view model.
 */
using System.Windows;
using System.Windows.Markup;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query.Config
{
    internal partial class QueryWidgetDialogView : IComponentConnector
    {
        public QueryWidgetDialogView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext is cast on every access. If it is not a QueryWidgetDialogViewModel the cast
        /// throws, and a null DataContext makes the handlers throw when they call through it.
        /// </summary>
        private QueryWidgetDialogViewModel ViewModel
        {
            get { return (QueryWidgetDialogViewModel)DataContext; }
        }

        private void AddQuery_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddQuery();
        }

        private void EditQuery_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.EditSelectedQuery();
        }

        private void RemoveQuery_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.RemoveSelectedQuery();
        }

        private void MoveUpQuery_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.MoveUpSelectedQuery();
        }

        private void MoveDownQuery_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.MoveDownSelectedQuery();
        }
    }
}
