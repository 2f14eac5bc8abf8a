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
    }
}
