using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    /// <summary>
    /// Interaction logic for MapToolbarView.xaml
    /// </summary>
    internal partial class MapToolbarView : UserControl
    {
        /// <summary>
        /// Only loads the XAML layout; this class adds no behavior.
        /// </summary>
        public MapToolbarView()
        {
            InitializeComponent();
        }
    }
}
