/*
 * Code-behind for the histogram widget view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Histogram
{
  internal partial class HistogramWidgetView : UserControl
  {
    public HistogramWidgetView()
    {
      InitializeComponent();
    }
  }
}
