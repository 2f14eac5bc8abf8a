namespace ESRI.ArcGIS.OperationsDashboard.Internal {
    internal partial class DesktopOperationView : System.Windows.Controls.UserControl {
        /// <summary>
        /// InitializeComponent loads the XAML and assigns named parts such as DockSite; they are
        /// null before it runs.
        /// </summary>
        public DesktopOperationView() {
            InitializeComponent();
        }
    }
}
