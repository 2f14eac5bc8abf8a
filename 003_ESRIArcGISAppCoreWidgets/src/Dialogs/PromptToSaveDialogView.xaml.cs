using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Asks whether to save the changes of a view: Save saves, OK closes without saving.
    /// </summary>
    internal partial class PromptToSaveDialogView : Window
    {
        public PromptToSaveDialogView()
        {
            InitializeComponent();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            ((PromptToSaveDialogViewModel)DataContext).Save();
        }
    }
}
