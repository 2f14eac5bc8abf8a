/*
 * Turns a bar chart widget's settings and a data source into bars for the view. At most one query
 * is pending at a time, and it is held in _query. Starting a new update, changing most widget
 * settings, confirming the configuration dialog, and deactivating all cancel that query, and a
 * canceled result is dropped. Feature action wrappers are rebuilt whenever the widget's action
 * settings change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.BarChart.Config;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.PieChart;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.BarChart
{
    using Query = ESRI.ArcGIS.AppCore.Widgets.Query;

    /// <summary>
    /// Bar chart widget view model: on each data source update it queries the source for the
    /// chart's display type (a statistic per field, a value per feature, or a count per unique value)
    /// and publishes one bar per result, as the pie chart does with its slices.
    /// </summary>
    internal class BarChartWidgetViewModel : WidgetViewModel
    {
        private IEnumerable<ChartDataElementViewModel> _chartData;
        private string _displayName;
        /// <summary>
        /// The pending query, kept so it can be canceled; null when no query is pending.
        /// </summary>
        private Query _query;
        private bool _isPreview;

        public BarChartWidgetViewModel(BarChartWidget widget, bool isPreview)
        {
            Widget = widget;
            // Subscribed first, so changes to actions, the source id or other settings are handled
            // from then on.
            Widget.PropertyChanged += Widget_PropertyChanged;
            _isPreview = isPreview;
            FindFeatureActions();
        }

        public BarChartWidgetViewModel(BarChartWidget widget)
            : this(widget, false)
        {
        }

        public BarChartWidget BarChartWidget
        {
            get { return Widget as BarChartWidget; }
        }

        public List<FeatureActionViewModel> FeatureActions { get; private set; }
        public FeatureActionViewModel ClickFeatureAction { get; private set; }

        public IEnumerable<ChartDataElementViewModel> ChartData
        {
            get { return _chartData; }
            private set { SetProperty(ref _chartData, value, "ChartData"); }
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
                // Returns the widget's own source id when one is set, and otherwise whatever the
                // base class returns.
                if (!String.IsNullOrEmpty(BarChartWidget.DataSourceId))
                    return new[] { BarChartWidget.DataSourceId };
                return base.DataSourceIds;
            }
        }

        public override void DataSourceUpdated(DataSource dataSource)
        {
            // UpdateChartData is async void and returns at its first await, so IsInitialized turns
            // true and the base call runs before the bars arrive.
            UpdateChartData(dataSource);
            if (!IsInitialized)
                IsInitialized = true;
            base.DataSourceUpdated(dataSource);
        }

        public override void DataSourceRemoved(DataSource dataSource)
        {
            // Clearing the id raises a change on the widget, which Widget_PropertyChanged turns
            // into a notice for AreDataSourcesDefined.
            BarChartWidget.DataSourceId = null;
            ChartData = null;
            base.DataSourceRemoved(dataSource);
        }

        public override void Deactivate()
        {
            // Without this, a query still running would publish bars after deactivation.
            CancelAndClearQuery();
            base.Deactivate();
        }

        public override bool CanConfigure
        {
            get { return true; }
        }

        public override bool Configure(ViewModel owner, IList<DataSource> dataSources)
        {
            // The dialog edits a clone; OK copies it onto the live widget.
            var vm = new BarChartDialogViewModel(dataSources, BarChartWidget);
            var showDialog = DialogManager.ShowDialog(vm, owner);
            // ShowDialog returns a nullable bool, and only true counts as OK; a cancel or close
            // leaves the widget untouched.
            if (showDialog == null || !showDialog.Value)
                return false;
            // The pending query was built for the old settings, so it is canceled before the
            // dialog's copy is written onto the widget.
            CancelAndClearQuery();
            vm.PreviewBarChartWidget.CopyTo(BarChartWidget);
            return true;
        }

        public override object[] Extensions
        {
            get { return Widgets.Common.Util.GetExtensions(BarChartWidget.FeatureActions, BarChartWidget.ClickFeatureAction); }
        }

        private void Widget_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Action changes rebuild the wrappers, and a source change only raises
            // AreDataSourcesDefined. Any other setting cancels the pending query, so results for
            // the old settings are dropped; no new query is started here.
            if (e.PropertyNameIs(() => BarChartWidget.FeatureActions) || e.PropertyNameIs(() => BarChartWidget.ClickFeatureAction))
                FindFeatureActions();
            else if (e.PropertyNameIs(() => BarChartWidget.DataSourceId))
                NotifyPropertyChanged(() => AreDataSourcesDefined);
            else
                CancelAndClearQuery();
        }

        private void CancelAndClearQuery()
        {
            if (_query != null)
                _query.Cancel();
            _query = null;
        }

        private async void UpdateChartData(DataSource dataSource)
        {
            // Any earlier query is canceled before this one replaces it in _query.
            CancelAndClearQuery();
            var widget = BarChartWidget;
            // Without fields, a cutoff of at least 1, or colours, there is nothing to draw, so the
            // bars are cleared and no query runs.
            if (widget.Fields == null || widget.Fields.Length < 1 || widget.Cutoff < 1 || widget.Colors == null)
            {
                ChartData = null;
                return;
            }

            var query = _query = new Query { ReturnGeometry = widget.DisplayType == ChartDisplayType.UniqueValues };
            var fields = new List<string>(widget.Fields);
            // For single features, the object id, label and normalize fields are each added once,
            // and empty names are skipped. For example, Fields {POP}, ObjectIdField OBJECTID,
            // LabelField NAME and no NormalizeField give POP, OBJECTID, NAME.
            if (widget.DisplayType == ChartDisplayType.Features)
                foreach (var field in new[] { dataSource.ObjectIdField, widget.LabelField, widget.NormalizeField })
                    if (!String.IsNullOrEmpty(field) && !fields.Contains(field))
                        fields.Add(field);
            query.Fields = fields.ToArray();
            if (widget.DisplayType == ChartDisplayType.Features && !String.IsNullOrEmpty(widget.SortField))
            {
                query.SortField = widget.SortField;
                query.SortOrder = widget.SortOrder;
            }

            // Attributes asks the source for one statistic result over the fields; the other
            // displays fetch features.
            QueryResult result = widget.DisplayType == ChartDisplayType.Attributes
                ? await dataSource.ExecuteQueryStatistic(widget.Statistic, query)
                : await dataSource.ExecuteQuery(query);
            // A canceled query leaves ChartData and DisplayName as they were.
            if (result.Canceled)
                return;

            var elements = new List<ChartDataElement>();
            if (result.Features != null)
            {
                switch (widget.DisplayType)
                {
                    case ChartDisplayType.Attributes:
                        // Only a single returned feature is used. Each field with a non-null value
                        // becomes one bar, keyed and labeled by that field's label.
                        if (result.Features.Count == 1)
                            foreach (var field in widget.Fields.Where(f => result.Features[0].Attributes[f] != null))
                            {
                                var label = dataSource.GetFieldLabel(field);
                                elements.Add(new ChartDataElement { Key = label, Label = label, Value = Convert.ToDouble(result.Features[0].Attributes[field]) });
                            }
                        break;
                    case ChartDisplayType.Features:
                        // Takes at most Cutoff features, in the order the query returned them;
                        // only the first field is charted.
                        foreach (var graphic in result.Features.Take(widget.Cutoff))
                        {
                            var value = graphic.Attributes[widget.Fields[0]];
                            // With no normalize field, or a null normalizer value, the divisor is
                            // 1. A null value converts to 0 with HasValue false. For example, a
                            // value of 50 with a normalizer of 200 gives 0.25, and a normalizer of
                            // 0 gives an infinite value, because double division does not throw.
                            var normalizer = String.IsNullOrEmpty(widget.NormalizeField) ? null : graphic.Attributes[widget.NormalizeField];
                            var label = graphic.GetValue(dataSource, widget.LabelField);
                            // The key is the feature's object id, or its position in the list when
                            // the source has no object id field.
                            elements.Add(new ChartDataElement
                            {
                                Key = String.IsNullOrEmpty(dataSource.ObjectIdField) ? elements.Count.ToString() : graphic.Attributes[dataSource.ObjectIdField].ToString(),
                                Label = label != null ? label.ToString() : null,
                                Value = Convert.ToDouble(value) / (normalizer != null ? Convert.ToDouble(normalizer) : 1),
                                HasValue = value != null,
                                Graphics = new List<Graphic> { graphic }
                            });
                        }
                        break;
                    case ChartDisplayType.UniqueValues:
                        var groups = result.Features.GroupBy(g => g.GetValue(dataSource, widget.Fields[0]));
                        // Frequency puts the largest groups first, and ties keep the order in
                        // which they first appear; otherwise groups go by value ascending. For
                        // example, A, B, A, C by frequency gives A (2), B (1), C (1).
                        groups = widget.UniqueValuesSortType == BarChartUniqueValuesSortType.Frequency
                            ? groups.OrderByDescending(g => g.Count())
                            : groups.OrderBy(g => g.Key);
                        foreach (var group in groups.Take(widget.Cutoff))
                        {
                            // A null value gets the localized null text as both its key and its
                            // label.
                            var key = group.Key != null ? group.Key.ToString() : StringResources.Null;
                            elements.Add(new ChartDataElement { Key = key, Label = key, Value = group.Count(), Graphics = group.ToList() });
                        }
                        break;
                }
            }

            // Every bar takes the chart's colour ramp in turn.
            var colors = new ColorRamp { Colors = new List<Color>(widget.Colors) }.CreateUniqueRamp(Math.Max(elements.Count, 1), 255);
            // Math.Max keeps the ramp request at one colour or more even when there are no bars;
            // bar i takes colour i.
            for (var i = 0; i < elements.Count; i++)
                elements[i].Color = colors[i];
            // An empty result publishes null rather than an empty list, just as the early exit
            // above does.
            ChartData = elements.Count > 0
                ? elements.Select(e => new ChartDataElementViewModel(e, !_isPreview, widget.DataSourceId, ClickFeatureAction, FeatureActions)).ToList()
                : null;
            DisplayName = dataSource.GetWidgetDisplayName(widget.DisplayField);
        }

        private void FindFeatureActions()
        {
            // Called from the constructor and again whenever FeatureActions or ClickFeatureAction
            // changes, so the wrappers follow the widget; no click action gives null.
            FeatureActions = Widgets.Common.Util.FindFeatureActions(BarChartWidget.FeatureActions);
            ClickFeatureAction = BarChartWidget.ClickFeatureAction != null
                ? WrapperFactory.CreateWrapper<FeatureActionViewModel>(BarChartWidget.ClickFeatureAction)
                : null;
        }
    }
}
