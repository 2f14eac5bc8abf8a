using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Shows a message while a task runs; the view model closes it when the task ends.
    /// </summary>
    internal partial class ProgressDialogView : Window
    {
        public ProgressDialogView()
        {
            InitializeComponent();
        }
    }
}
