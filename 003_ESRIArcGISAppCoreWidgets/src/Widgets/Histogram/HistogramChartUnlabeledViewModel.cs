/*
 * Adds no members and only makes the protected base constructor public for the unlabeled chart
 * view.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Histogram
{
  internal class HistogramChartUnlabeledViewModel : HistogramChartViewModel
  {
    public HistogramChartUnlabeledViewModel(HistogramWidgetViewModel widget) : base(widget)
    {
    }
  }
}
