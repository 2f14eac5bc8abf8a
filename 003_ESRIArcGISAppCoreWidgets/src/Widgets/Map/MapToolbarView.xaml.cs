using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Widgets.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    /// <summary>
    /// Interaction logic for MapToolbarView.xaml
    /// </summary>
    internal partial class MapToolbarView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout; its buttons configure the toolbar and its tools.
        /// </summary>
        public MapToolbarView()
        {
            InitializeComponent();
        }

        private void Configure_Click(object sender, RoutedEventArgs e)
        {
            ((MapToolbarViewModel)DataContext).Configure();
        }

        private void ConfigureTool_Click(object sender, RoutedEventArgs e)
        {
            var tool = (MapToolViewModel)((FrameworkElement)sender).DataContext;
            tool.Configure((MapToolbarViewModel)DataContext);
        }
    }
}
