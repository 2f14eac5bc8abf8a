/*
 * Drives a histogram widget. When its data source updates, it queries the configured field (plus
 * the object id field, with geometry), keeps the returned features and buckets them into bars
 * through CreateIntervals. Only one query is tracked at a time: CancelAndClearQuery cancels it
 * before a new query starts, on deactivation, after reconfiguration and when the field changes.
 * Widget property changes are watched: ShowTicks swaps the chart, and UseProportionalValues
 * recomputes the bars from the kept features without querying again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Histogram.Config;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Histogram
{
  using Query = ESRI.ArcGIS.AppCore.Widgets.Query;

  /// <summary>
  /// Histogram widget: queries the field's values from its data source and splits their range
  /// into IntervalCount equal intervals, one bar each. The chart shows axis labels (ticks) or not.
  /// </summary>
  internal class HistogramWidgetViewModel : WidgetViewModel
  {
    private string _displayName;
    private HistogramChartViewModel _chart;
    private IList<HistogramInterval> _intervals;
    private IList<Graphic> _features;
    private Query _query;

    public HistogramWidgetViewModel(HistogramWidget widget)
    {
      // Widget must be set before the handler and CreateChart, since HistogramWidget reads it.
      Widget = widget;
      Widget.PropertyChanged += Widget_PropertyChanged;
      CreateChart();
    }

    public HistogramWidget HistogramWidget
    {
      get { return Widget as HistogramWidget; }
    }

    /// <summary>
    /// The labeled chart when the widget shows ticks, else the unlabeled one.
    /// </summary>
    public HistogramChartViewModel Chart
    {
      get { return _chart; }
      private set { SetProperty(ref _chart, value, "Chart"); }
    }

    /// <summary>
    /// The bars, lowest interval first; null without values.
    /// </summary>
    public IList<HistogramInterval> Intervals
    {
      get { return _intervals; }
      private set { SetProperty(ref _intervals, value, "Intervals"); }
    }

    public string DisplayName
    {
      get { return _displayName; }
      internal set { SetProperty(ref _displayName, value, "DisplayName"); }
    }

    public override bool IsDataSourceConsumer
    {
      get { return true; }
    }

    public override string[] DataSourceIds
    {
      get
      {
        // With no data source id configured, the base class decides the ids.
        return !string.IsNullOrEmpty(HistogramWidget.DataSourceId) ? new[] { HistogramWidget.DataSourceId } : base.DataSourceIds;
      }
    }

    public override void DataSourceUpdated(DataSource dataSource)
    {
      UpdateIntervals(dataSource);

      // UpdateIntervals is async void, so this runs once its query has started, usually before the
      // bars arrive.
      if (!IsInitialized)
        IsInitialized = true;

      base.DataSourceUpdated(dataSource);
    }

    public override void DataSourceRemoved(DataSource dataSource)
    {
      HistogramWidget.DataSourceId = null;
      // Dropping the features makes a later UseProportionalValues change give null bars rather
      // than bars from the removed source.
      _features = null;
      Intervals = null;
      base.DataSourceRemoved(dataSource);
    }

    public override void Deactivate()
    {
      CancelAndClearQuery();
      base.Deactivate();
    }

    public override bool CanConfigure
    {
      get { return true; }
    }

    public override bool Configure(ViewModel owner, IList<DataSource> dataSources)
    {
      var vm = new HistogramDialogViewModel(dataSources, HistogramWidget);
      if (!DialogManager.ShowDialog(vm, owner).GetValueOrDefault())
        return false;

      // Cancels a pending query before the edited settings are copied in, so a result started
      // under the old settings is not awaited as current.
      CancelAndClearQuery();
      vm.PreviewHistogramWidget.CopyTo(HistogramWidget);
      return true;
    }

    public override object[] Extensions
    {
      get { return Util.GetExtensions(HistogramWidget.FeatureActions, HistogramWidget.ClickFeatureAction); }
    }

    /// <summary>
    /// Splits the range of the field's non-null values into intervalCount equal intervals (one
    /// when all values are equal) and counts the features in each; the highest interval also
    /// holds the maximum. Null when no feature has a value.
    /// </summary>
    internal static IList<HistogramInterval> CreateIntervals(IEnumerable<Graphic> features, string field, int intervalCount, bool useProportionalValues)
    {
      var values = (features ?? new Graphic[0])
        .Where(f => f.Attributes.ContainsKey(field) && f.Attributes[field] != null)
        .Select(f => new { Feature = f, Value = Convert.ToDouble(f.Attributes[field]) }).ToList();
      // An interval count below one gives no bars instead of an empty or negative range.
      if (values.Count == 0 || intervalCount < 1)
        return null;

      double min = values.Min(v => v.Value);
      double max = values.Max(v => v.Value);
      // When every value is equal, one interval is used and its width is 0, which avoids splitting
      // a zero range.
      int count = max > min ? intervalCount : 1;
      double width = (max - min) / count;

      var intervals = Enumerable.Range(0, count).Select(i => new HistogramInterval
      {
        Minimum = min + i * width,
        Maximum = i == count - 1 ? max : min + (i + 1) * width,
        Features = new List<Graphic>(),
      }).ToList();

      foreach (var value in values)
      {
        // Values at the maximum would index one past the end, so they are clamped into the last
        // interval. Example: values 0, 5 and 10 with two intervals give min 0, width 5 and
        // intervals 0–5 and 5–10. Value 0 goes to index 0, value 5 to index 1, and value 10 gives
        // 2, clamped to 1. The counts are 1 and 2.
        int index = width > 0 ? Math.Min((int)((value.Value - min) / width), count - 1) : 0;
        intervals[index].Features.Add(value.Feature);
      }

      foreach (var interval in intervals)
      {
        interval.Count = interval.Features.Count;
        // Shares are of the features that have a value, not of all queried features: the counts 1
        // and 2 above give 33.33 and 66.67.
        interval.Value = useProportionalValues ? interval.Count * 100.0 / values.Count : interval.Count;
        // Bounds are rounded to at most two decimals with group separators, e.g. 1234.567 reads
        // "1,234.57" in an English culture.
        interval.Label = string.Format(CultureInfo.CurrentCulture, "{0:#,0.##} - {1:#,0.##}", interval.Minimum, interval.Maximum);
      }

      return intervals;
    }

    private async void UpdateIntervals(DataSource dataSource)
    {
      CancelAndClearQuery();
      // With no field there is nothing to count, so the old bars and features are cleared.
      if (string.IsNullOrEmpty(HistogramWidget.Field))
      {
        _features = null;
        Intervals = null;
        return;
      }

      // The features are kept with their geometry so that a bar's feature actions can use them.
      var fields = new List<string> { HistogramWidget.Field };
      // The object id field is added only when it exists and differs from the counted field, so no
      // field is requested twice.
      if (!string.IsNullOrEmpty(dataSource.ObjectIdField) && dataSource.ObjectIdField != HistogramWidget.Field)
        fields.Add(dataSource.ObjectIdField);
      _query = new Query { Fields = fields.ToArray(), ReturnGeometry = true };

      QueryResult result = await dataSource.ExecuteQuery(_query);
      // A query cancelled by a later call leaves the bars to that call.
      if (result.Canceled)
        return;

      _features = result.Features;
      Intervals = CreateIntervals(_features, HistogramWidget.Field, HistogramWidget.IntervalCount, HistogramWidget.UseProportionalValues);

      // The configuration dialog names its preview itself.
      if (!IsPreview)
        DisplayName = dataSource.GetWidgetDisplayName(HistogramWidget.DisplayField);
    }

    private void CancelAndClearQuery()
    {
      if (_query != null)
        _query.Cancel();
      // Cleared so the next call does not cancel a query that has already finished.
      _query = null;
    }

    private void CreateChart()
    {
      // Chart is still null on the first call, from the constructor.
      if (Chart != null)
        Chart.Deactivate();

      if (HistogramWidget.ShowTicks)
        Chart = new HistogramChartLabeledViewModel(this);
      else
        Chart = new HistogramChartUnlabeledViewModel(this);
    }

    private void Widget_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyNameIs(() => HistogramWidget.ShowTicks))
      {
        CreateChart();
      }
      else if (e.PropertyNameIs(() => HistogramWidget.UseProportionalValues))
      {
        // Counts and shares come from the same features: no new query.
        Intervals = CreateIntervals(_features, HistogramWidget.Field, HistogramWidget.IntervalCount, HistogramWidget.UseProportionalValues);
      }
      else if (e.PropertyNameIs(() => HistogramWidget.Field))
      {
        // Only the running query is cancelled; the bars for the new field wait for the next data
        // source update.
        CancelAndClearQuery();
      }
      else if (e.PropertyNameIs(() => HistogramWidget.DataSourceId))
      {
        NotifyPropertyChanged(() => AreDataSourcesDefined);
      }
    }
  }
}
