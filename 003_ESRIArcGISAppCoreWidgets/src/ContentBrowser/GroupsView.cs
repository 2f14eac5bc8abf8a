using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
	internal partial class GroupsView : UserControl
	{
        /// <summary>
        /// Constructs the view; the ItemOverviewVisible state slides the overview pane using
        /// ItemOverviewTransform.
        /// </summary>
        public GroupsView()
        {
            this.InitializeComponent();
        }

        private BrowserPanelViewModel ViewModel
        {
            get { return (BrowserPanelViewModel)DataContext; }
        }

        // A double-click chooses the item and closes the browser.
        private void ItemsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = ((ListBox)sender).SelectedItem as ItemViewModel;
            if (item != null)
                item.Open();
        }

        private void OverviewButton_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.SelectedItem != null)
                ViewModel.ShowItemOverview(ViewModel.SelectedItem);
        }
	}
}
