/*
 * Code-behind for the histogram configuration dialog window, which adds nothing beyond
 * construction.
 */
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Tasks;


namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Histogram.Config
{
    internal partial class HistogramDialogView : Window
    {
        public HistogramDialogView()
        {
            // Builds the window's elements from its XAML markup.
            InitializeComponent();
        }
    }
}
