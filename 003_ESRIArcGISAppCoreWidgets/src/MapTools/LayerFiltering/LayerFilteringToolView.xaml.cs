/*
 * WPF user control code-behind that only loads its XAML-defined layout when constructed.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.LayerFiltering
{
    /// <summary>
    /// Interaction logic for LayerFilteringToolView.xaml
    /// </summary>
    internal partial class LayerFilteringToolView : UserControl
    {
        public LayerFilteringToolView()
        {
            // Builds the markup's elements; named fields stay null until this call runs.
            InitializeComponent();
        }
    }
}
