/*
 * A chart view model for the labeled view. It adds UseProportionalValues, read straight from the
 * histogram widget, and raises it again whenever the widget reports that property changed. This
 * class holds its own widget subscription next to the base class's, and each subscription is
 * removed in the matching Deactivate.
 */
using System.ComponentModel;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Histogram
{
  internal class HistogramChartLabeledViewModel : HistogramChartViewModel
  {
    public HistogramChartLabeledViewModel(HistogramWidgetViewModel widget) : base(widget)
    {
      // Adds a second subscription so changes to UseProportionalValues reach this view model's
      // bindings; Deactivate removes it.
      Widget.HistogramWidget.PropertyChanged += HistogramWidget_PropertyChanged;
    }

    public override void Deactivate()
    {
      // This handler is removed first, and then the base removes its own.
      Widget.HistogramWidget.PropertyChanged -= HistogramWidget_PropertyChanged;
      base.Deactivate();
    }

    private void HistogramWidget_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyNameIs(() => Widget.HistogramWidget.UseProportionalValues))
      {
        NotifyPropertyChanged(() => UseProportionalValues);
      }
    }

    public bool UseProportionalValues
    {
      get
      {
        return Widget.HistogramWidget.UseProportionalValues;
      }
    }
  }
}
