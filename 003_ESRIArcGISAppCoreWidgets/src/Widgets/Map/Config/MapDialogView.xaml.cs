/*
 * Code-behind for the map dialog window; its choose-web-map button calls ChooseWebMap on the
 * MapDialogViewModel that must be its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config
{
    internal partial class MapDialogView : Window
    {
        public MapDialogView()
        {
            InitializeComponent();
        }

        private void ChooseWebMap_Click(object sender, RoutedEventArgs e)
        {
            ((MapDialogViewModel)DataContext).ChooseWebMap();
        }
    }
}
