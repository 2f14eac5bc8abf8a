using System.Windows;

namespace ESRI.ArcGIS.AppCore.Controls
{
    internal partial class ImageDialogView
    {
        public ImageDialogView()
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
