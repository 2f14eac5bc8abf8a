using System.Windows;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs
{
    /// <summary>
    /// Shows the progress of loading a view given on the command line, and why it failed.
    /// </summary>
    internal partial class LoadOperationViewDialogView : Window
    {
        public LoadOperationViewDialogView()
        {
            InitializeComponent();
        }
    }
}
