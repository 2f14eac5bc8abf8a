/*
 * Code-behind of the window that defines one layer filter; it only loads its XAML and has no
 * handlers.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.LayerFiltering.Config
{
    internal partial class LayerFilterDefinitionDialogView : Window
    {
        public LayerFilterDefinitionDialogView()
        {
            InitializeComponent();
        }
    }
}
