using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Config
{
    /// <summary>
    /// Interaction logic for AddinActionDialogView.xaml
    /// </summary>
    internal partial class AddinActionDialogView : Window
    {
        /// <summary>
        /// Hosts the add-in's configuration page; OKButton keeps the configuration it returns.
        /// </summary>
        public AddinActionDialogView()
        {
            InitializeComponent();
        }
    }
}
