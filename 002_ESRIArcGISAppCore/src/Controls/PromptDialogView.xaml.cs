using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Controls
{
    /// <summary>
    /// The prompt dialog view code-behind.
    /// </summary>
    internal partial class PromptDialogView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PromptDialogView"/> class.
        /// </summary>
        public PromptDialogView()
        {
            // Builds the window from XAML; OK is the default button, so Enter presses it.
            InitializeComponent();
        }

        // WebControl shows this dialog itself and reads Prompt once it returns true.
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
