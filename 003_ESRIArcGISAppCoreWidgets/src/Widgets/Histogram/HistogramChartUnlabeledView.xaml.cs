/*
 * Code-behind for the unlabeled histogram chart view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Histogram
{
  internal partial class HistogramChartUnlabeledView : UserControl
  {
    public HistogramChartUnlabeledView()
    {
      InitializeComponent();
    }
  }
}
