namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Interaction logic for CoordinateDisplayDialogView.xaml
    /// </summary>
    internal partial class CoordinateDisplayDialogView
    {
        public CoordinateDisplayDialogView()
        {
            InitializeComponent();
        }
    }
}
