using System.Windows;

namespace ESRI.ArcGIS.AppCore.Controls
{
    internal partial class HyperlinkDialogView
    {
        public HyperlinkDialogView()
        {
            InitializeComponent();
        }

        // WebControl shows this dialog itself and reads the address once it returns true.
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
