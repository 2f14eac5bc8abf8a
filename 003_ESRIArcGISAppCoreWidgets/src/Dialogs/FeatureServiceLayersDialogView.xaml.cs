namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Interaction logic for FeatureServiceLayersDialogView.xaml
    /// </summary>
    internal partial class FeatureServiceLayersDialogView
    {
        public FeatureServiceLayersDialogView()
        {
            InitializeComponent();
        }
    }
}
