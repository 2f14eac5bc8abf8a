using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    /// <summary>
    /// The last entry of a panel's list while the portal has more items: loads the next page.
    /// </summary>
    internal partial class MoreItemsView : UserControl
    {
        public MoreItemsView()
        {
            InitializeComponent();
        }

        private void MoreButton_Click(object sender, RoutedEventArgs e)
        {
            ((MoreItemsViewModel)DataContext).LoadMore();
        }
    }
}
