namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Directions.Config
{
    /// <summary>
    /// Interaction logic for DirectionsDialogView.xaml
    /// </summary>
    partial class DirectionsDialogView
    {
        public DirectionsDialogView()
        {
            InitializeComponent();
        }
    }
}
