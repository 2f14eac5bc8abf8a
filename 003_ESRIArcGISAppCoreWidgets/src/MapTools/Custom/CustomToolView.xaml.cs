/*
 * Code-behind of the custom tool's view; it only loads its XAML and has no handlers.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Custom
{
    using System.Windows.Controls;

    internal partial class CustomToolView : UserControl
    {
        public CustomToolView()
        {
            InitializeComponent();
        }
    }
}
