using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Lists the widgets that depend on what is being removed; OK removes it all the same.
    /// </summary>
    internal partial class DependentWidgetsDialogView : Window
    {
        public DependentWidgetsDialogView()
        {
            InitializeComponent();
        }
    }
}
