/*
 * Base view model for the histogram charts. It exposes the widget's axis bounds as objects, where
 * null lets the chart compute the bound itself. The constructor subscribes to the histogram
 * widget's PropertyChanged, and Deactivate removes that subscription again. MinValue and MaxValue
 * are raised together whenever either bound changes.
 */
using System.ComponentModel;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Histogram
{
  internal class HistogramChartViewModel : ViewModel, IScreen
  {
    private readonly HistogramWidgetViewModel _widget;

    /// <summary>
    /// Create an instance of HistogramChartViewModel.
    /// </summary>
    protected HistogramChartViewModel(HistogramWidgetViewModel widget)
    {
      _widget = widget;
      _widget.HistogramWidget.PropertyChanged += _widget_PropertyChanged;
    }

    /// <summary>
    /// Get the widget.
    /// </summary>
    public HistogramWidgetViewModel Widget
    {
      get { return _widget; }
    }

    /// <summary>
    /// The explicit min is returned only when the max is computed or not smaller. For example, an
    /// explicit min of 5 with an explicit max of 3 returns null for both bounds.
    /// </summary>
    public object MinValue
    {
      get
      {
        if (_widget.HistogramWidget.MinValue.Type == BarChartAxisValueType.Explicit
          && (_widget.HistogramWidget.MaxValue.Type == BarChartAxisValueType.Computed
          || _widget.HistogramWidget.MinValue.Value <= _widget.HistogramWidget.MaxValue.Value))
        {
          return _widget.HistogramWidget.MinValue.Value;
        }

        return null;
      }
    }

    /// <summary>
    /// This uses the same rule as MinValue: the explicit max is returned only if the min is
    /// computed or does not exceed it.
    /// </summary>
    public object MaxValue
    {
      get
      {
        if (_widget.HistogramWidget.MaxValue.Type == BarChartAxisValueType.Explicit
          && (_widget.HistogramWidget.MinValue.Type == BarChartAxisValueType.Computed
          || _widget.HistogramWidget.MinValue.Value <= _widget.HistogramWidget.MaxValue.Value))
        {
          return _widget.HistogramWidget.MaxValue.Value;
        }

        return null;
      }
    }

    /// <summary>
    /// Called after the screen is activated.
    /// </summary>
    public void Activate()
    {
    }

    /// <summary>
    /// Called after the screen has been deactivated.
    /// </summary>
    public virtual void Deactivate()
    {
      _widget.HistogramWidget.PropertyChanged -= _widget_PropertyChanged;
    }

    /// <summary>
    /// Either bound can change whether the other one is shown, so both are raised for each change.
    /// </summary>
    private void _widget_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyNameIs(() => _widget.HistogramWidget.MinValue))
      {
        NotifyPropertyChanged(() => MinValue);
        NotifyPropertyChanged(() => MaxValue);
      }
      else if (e.PropertyNameIs(() => _widget.HistogramWidget.MaxValue))
      {
        NotifyPropertyChanged(() => MinValue);
        NotifyPropertyChanged(() => MaxValue);
      }
    }
  }
}
