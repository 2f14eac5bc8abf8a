using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    /// <summary>
    /// The selected item's overview beside a panel's list: more info opens the item details.
    /// </summary>
    internal partial class ItemOverviewView : UserControl
    {
        public ItemOverviewView()
        {
            InitializeComponent();
        }

        private ItemOverviewViewModel ViewModel
        {
            get { return (ItemOverviewViewModel)DataContext; }
        }

        private void MoreInfoButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ShowMoreInfo();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Close();
        }
    }
}
