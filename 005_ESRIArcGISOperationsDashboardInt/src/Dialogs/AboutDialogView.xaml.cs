/*
 * Code-behind for the about window, whose visit button calls the AboutDialogViewModel held in
 * DataContext.
 */
using System.Windows;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs
{
    /// <summary>
    /// The program's and the runtime's versions.
    /// </summary>
    internal partial class AboutDialogView : Window
    {
        public AboutDialogView()
        {
            InitializeComponent();
        }

        private void VisitButton_Click(object sender, RoutedEventArgs e)
        {
            ((AboutDialogViewModel)DataContext).VisitEsriDotCom();
        }
    }
}
