using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History
{
    partial class GraphicsView : UserControl
    {
        /// <summary>
        /// The shared graphics' text, and a button that shows or hides them on the map.
        /// </summary>
        public GraphicsView()
        {
            InitializeComponent();
        }

        private void ShowButton_Click(object sender, RoutedEventArgs e)
        {
            ((GraphicsViewModel)DataContext).ToggleShow();
        }
    }
}
