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
        /// The code-behind only loads the XAML, which declares no content of its own.
        /// </summary>
        public GraphicsView()
        {
            InitializeComponent();
        }
    }
}
