/*
 * A user control that only builds its XAML-declared content when constructed.
 */
namespace ESRI.ArcGIS.OperationsDashboard.Internal.Controls {
    public partial class WindowManagementPanel : System.Windows.Controls.UserControl {
        public WindowManagementPanel() {
            InitializeComponent();
        }
    }
}
