using System.Collections.Generic;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Histogram
{
  /// <summary>
  /// One bar of a histogram: the features whose field value falls in [Minimum, Maximum).
  /// </summary>
  internal class HistogramInterval
  {
    public double Minimum { get; set; }

    public double Maximum { get; set; }

    public string Label { get; set; }

    public int Count { get; set; }

    /// <summary>
    /// The bar height: the count, or the share of all counted features in percent.
    /// </summary>
    public double Value { get; set; }

    public IList<Graphic> Features { get; set; }
  }
}
