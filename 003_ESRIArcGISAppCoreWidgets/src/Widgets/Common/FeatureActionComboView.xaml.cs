/*
 * Code-behind for the feature action combo view; its constructor only loads the XAML.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common
{
    internal partial class FeatureActionComboView
    {
        public FeatureActionComboView()
        {
            InitializeComponent();
        }
    }
}
