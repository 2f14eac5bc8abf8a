using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Config
{
    internal partial class AddinActionDialogView : Window
    {
        public AddinActionDialogView()
        {
            InitializeComponent();
        }
    }
}
