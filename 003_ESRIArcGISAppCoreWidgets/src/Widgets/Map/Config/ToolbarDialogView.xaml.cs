/*
 * Code-behind for the toolbar dialog window; it only loads its XAML.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config
{
    internal partial class ToolbarDialogView : Window
    {
        public ToolbarDialogView()
        {
            InitializeComponent();
        }
    }
}
