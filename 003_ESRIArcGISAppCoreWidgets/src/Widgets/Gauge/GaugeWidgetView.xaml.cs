/*
 * Code-behind for a XAML user control that adds no logic beyond construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;


namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Gauge
{
    internal partial class GaugeWidgetView : UserControl
    {
        public GaugeWidgetView()
        {
            // Loads the elements declared in the XAML markup, which must happen before any of them
            // are used.
            InitializeComponent();
        }
    }
}
