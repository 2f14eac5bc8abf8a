using System.Windows;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs
{
    /// <summary>
    /// Lists what the opened view could not reach (network, maps, services).
    /// </summary>
    internal partial class WarningDialogView : Window
    {
        public WarningDialogView()
        {
            InitializeComponent();
        }
    }
}
