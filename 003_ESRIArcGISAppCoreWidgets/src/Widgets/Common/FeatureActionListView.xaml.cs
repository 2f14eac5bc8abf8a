using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common
{
    /// <summary>
    /// Interaction logic for FeatureActionListView.xaml
    /// </summary>
    internal partial class FeatureActionListView
    {
        /// <summary>
        /// Code-behind only loads the XAML markup. Listing, filtering and ordering of actions are
        /// handled outside this class.
        /// </summary>
        public FeatureActionListView()
        {
            InitializeComponent();
        }

        // An item's check box adds the action to the widget or removes it (IsIncluded); these
        // buttons run the list's and the item's calls.
        private void Configure_Click(object sender, RoutedEventArgs e)
        {
            ((FeatureActionListItemViewModel)((FrameworkElement)sender).DataContext).Configure();
        }

        private void MoveUp_Click(object sender, RoutedEventArgs e)
        {
            ((FeatureActionListViewModel)DataContext).MoveSelectedToolUp();
        }

        private void MoveDown_Click(object sender, RoutedEventArgs e)
        {
            ((FeatureActionListViewModel)DataContext).MoveSelectedToolDown();
        }
    }
}
