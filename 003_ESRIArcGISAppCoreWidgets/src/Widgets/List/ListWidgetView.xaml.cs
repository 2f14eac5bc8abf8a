using System.Windows;
using System.Windows.Input;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.List
{
    internal partial class ListWidgetView
    {
        public ListWidgetView()
        {
            InitializeComponent();
        }

        private ListWidgetViewModel ViewModel
        {
            get { return (ListWidgetViewModel)DataContext; }
        }

        private void Item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = ItemsListBox.SelectedItem as ListItemViewModel;
            if (item != null)
                ViewModel.ExecuteDoubleClickAction(item);
        }

        private void FeatureAction_Click(object sender, RoutedEventArgs e)
        {
            var item = ItemsListBox.SelectedItem as ListItemViewModel;
            var action = ((FrameworkElement)e.OriginalSource).DataContext as FeatureActionViewModel;
            if (item != null)
                ViewModel.ExecuteAction(action, item);
        }
    }
}
