/*
 * View model for a gauge widget: each data source update runs a statistic query, then turns the
 * single result row into gauge properties that raise change notifications. These are the value,
 * the min and max targets, the threshold, the color and the label. DataSourceUpdated starts
 * UpdateWidget, which computes the numbers and then calls SetValueLabel to format the label. The
 * pending query in _query is shared state. A new update, Configure and Deactivate all cancel it,
 * and a canceled result leaves every property as it was. Changes to the widget's configuration are
 * forwarded as notifications for the properties derived from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Gauge.Config;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.WebMap;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Infrastructure;
using System.Linq;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Gauge
{
    using Query = ESRI.ArcGIS.AppCore.Widgets.Query;
    /// <summary>
    /// Publishes gauge display state for binding and reads all settings from the GaugeWidget held
    /// in Widget.
    /// </summary>
    internal class GaugeWidgetViewModel : WidgetViewModel
    {
        private string _displayName;
        private bool _noData;
        private System.Windows.Media.Color _color;
        private double _value;
        private string _valueLabel;
        private double _minTarget;
        private double _maxTarget;
        private double _threshold;
        private bool _showLabels;
        /// <summary>
        /// The one query that may still be running; UpdateWidget replaces it each time.
        /// </summary>
        private Query _query;

        /// <summary>
        /// The subscription keeps the derived properties (orientation, percent symbol, data source
        /// flag) in sync when the widget's configuration changes.
        /// </summary>
        public GaugeWidgetViewModel(GaugeWidget widget)
        {
            Widget = widget;
            Widget.PropertyChanged += Widget_PropertyChanged;

            ShowTooltip = true;
        }

        /// <summary>
        /// Null if Widget is not a GaugeWidget.
        /// </summary>
        private GaugeWidget GaugeWidget
        {
            get { return this.Widget as GaugeWidget; }
        }

        /// <summary>
        /// Maps each watched widget property to the view model property that depends on it; all
        /// other widget changes are ignored here.
        /// </summary>
        private void Widget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyNameIs(() => GaugeWidget.Style))
                NotifyPropertyChanged(() => IsHorizontalOrVertical);
            else if (e.PropertyNameIs(() => GaugeWidget.IsThresholdInPercent))
                NotifyPropertyChanged(() => ThresholdPercentSymbol);
            else if (e.PropertyNameIs(() => GaugeWidget.DataSourceId))
                NotifyPropertyChanged(() => AreDataSourcesDefined);
        }

        public bool IsHorizontalOrVertical
        {
            // False for any style other than these two.
            get { return this.GaugeWidget.Style == GaugeStyle.Horizontal || this.GaugeWidget.Style == GaugeStyle.Vertical; }
        }

        public string ThresholdPercentSymbol
        {
            // Empty unless the threshold is given in percent, so the symbol appears only then.
            get { return !this.GaugeWidget.IsThresholdInPercent ? "" : StringResources.PercentSymbol; }
        }

        public bool ShowTooltip { get; internal set; }

        public string DisplayName
        {
            get { return _displayName; }
            internal set { SetProperty(ref _displayName, value, () => DisplayName); }
        }

        public bool ShowLabels
        {
            get { return _showLabels; }
            internal set { SetProperty(ref _showLabels, value, () => ShowLabels); }
        }

        public bool NoData
        {
            get { return _noData; }
            // Only UpdateWidget sets this: it is true when the query gave no single row or the
            // value field was null.
            private set { SetProperty(ref _noData, value, () => NoData); }
        }

        public System.Windows.Media.Color Color
        {
            get { return _color; }
            internal set { SetProperty(ref _color, value, () => Color); }
        }

        public double Value
        {
            get { return _value; }
            internal set { SetProperty(ref _value, value, () => Value); }
        }

        public string ValueLabel
        {
            get { return _valueLabel; }
            internal set { SetProperty(ref _valueLabel, value, () => ValueLabel); }
        }

        public double MinTarget
        {
            get { return _minTarget; }
            internal set { SetProperty(ref _minTarget, value, () => MinTarget); }
        }

        public double MaxTarget
        {
            get { return _maxTarget; }
            internal set { SetProperty(ref _maxTarget, value, () => MaxTarget); }
        }

        public double Threshold
        {
            get { return _threshold; }
            internal set { SetProperty(ref _threshold, value, () => Threshold); }
        }

        #region WidgetViewModel overrides

        public override void Deactivate()
        {
            base.Deactivate();

            // Any result that comes back after deactivation arrives canceled and is dropped.
            CancelAndClearQuery();
        }

        public override bool CanConfigure
        {
            get { return true; }
        }

        public override bool Configure(ViewModel owner, IList<DataSource> dataSources)
        {
            var vm = new GaugeDialogViewModel(dataSources, this.GaugeWidget);
            var result = DialogManager.ShowDialog(vm, owner);
            // A null dialog result counts as cancel, and the widget is left unchanged.
            if (!result.GetValueOrDefault())
                return false;
            // New settings make any running query's result stale; the next data source update runs
            // a fresh one.
            CancelAndClearQuery();
            return true;
        }

        public override bool IsDataSourceConsumer
        {
            get { return true; }
        }

        public override string[] DataSourceIds
        {
            get
            {
                var dataSourceId = (Widget as GaugeWidget).DataSourceId;
                // An id "abc" gives ["abc"]; a null or empty id falls back to the base list.
                return !string.IsNullOrEmpty(dataSourceId) ? new[] { dataSourceId } : base.DataSourceIds;
            }
        }

        public override void DataSourceUpdated(DataSource dataSource)
        {
            // UpdateWidget is async void, so it returns at its first await and IsInitialized is
            // set before the query finishes.
            this.UpdateWidget(dataSource);
            
            if (!this.IsInitialized)
                this.IsInitialized = true;

            base.DataSourceUpdated(dataSource);
        }

        public override void DataSourceRemoved(DataSource dataSource)
        {
            (this.Widget as GaugeWidget).DataSourceId = null;
            base.DataSourceRemoved(dataSource);
        }
        #endregion

        #region Private methods
        private void CancelAndClearQuery() 
        {
            // With no pending query this only leaves _query null.
            if (_query != null)
                _query.Cancel();
            _query = null;
        }
        private async void UpdateWidget(DataSource dataSource)
        {
            // Cancels the previous query so that its late result cannot overwrite this one.
            CancelAndClearQuery();
            this._query = new ESRI.ArcGIS.AppCore.Widgets.Query();
            // For the Count statistic no fields are set. Otherwise the query asks for the main
            // field plus each variable target field, with no duplicates. Example: Field "A",
            // variable min field "A", variable max field "B" gives ["A","B"].
            if (this.GaugeWidget.Statistic != Statistic.Count)
            {
                var fields = new List<string> { this.GaugeWidget.Field };
                if (this.GaugeWidget.MinTargetType == TargetValueType.Variable && !fields.Contains(this.GaugeWidget.MinValueField))
                    fields.Add(this.GaugeWidget.MinValueField);
                if (this.GaugeWidget.MaxTargetType == TargetValueType.Variable && !fields.Contains(this.GaugeWidget.MaxValueField))
                    fields.Add(this.GaugeWidget.MaxValueField);
                if (this.GaugeWidget.ThresholdTargetType == TargetValueType.Variable && !fields.Contains(this.GaugeWidget.ThresholdField))
                    fields.Add(this.GaugeWidget.ThresholdField);

                this._query.Fields = fields.ToArray();
            }

            QueryResult result = await dataSource.ExecuteQueryStatistic(this.GaugeWidget.Statistic, this._query);
            // A canceled query returns early and keeps the previous display.
            if (result.Canceled)
                return;
            
            Graphic feature = null;
            // Exactly one row is expected. Zero rows, several rows or a null list all give NoData
            // with Value 0.
            if (result.Features != null && result.Features.Count == 1)
            {
                feature = result.Features[0];

                // For Count, the targets always come from the fixed values, whatever their target
                // types, and the value comes from the "Count" attribute.
                if (this.GaugeWidget.Statistic == Statistic.Count)
                {
                    this.MinTarget = this.GaugeWidget.MinValue;
                    this.MaxTarget = this.GaugeWidget.MaxValue;
                    this.Threshold = this.GaugeWidget.ThresholdValue;
                    this.Value = Convert.ToDouble(feature.Attributes["Count"]);

                    this.NoData = false;
                }
                else
                {
                    this.MinTarget = this.GaugeWidget.MinTargetType == TargetValueType.Fixed ? this.GaugeWidget.MinValue : Convert.ToDouble(feature.Attributes[this.GaugeWidget.MinValueField]);
                    this.MaxTarget = this.GaugeWidget.MaxTargetType == TargetValueType.Fixed ? this.GaugeWidget.MaxValue : Convert.ToDouble(feature.Attributes[this.GaugeWidget.MaxValueField]);
                    this.Threshold = this.GaugeWidget.ThresholdTargetType == TargetValueType.Fixed ? this.GaugeWidget.ThresholdValue : Convert.ToDouble(feature.Attributes[this.GaugeWidget.ThresholdField]);

                    // A null value field still updates the targets above but marks the gauge as
                    // having no data.
                    if (feature.Attributes[this.GaugeWidget.Field] == null)
                    {
                        this.NoData = true;
                        this.Value = 0;
                    }
                    else
                    {
                        this.Value = Convert.ToDouble(feature.Attributes[this.GaugeWidget.Field]);
                        this.NoData = false;
                    }
                }
            }
            else
            {
                this.NoData = true;
                this.Value = 0;
            }

            // With no data, Color, ValueLabel, DisplayName and ShowLabels keep their earlier
            // values.
            if (this.NoData)
                return;

            if (this.GaugeWidget.HasThreshold)
            {
                var thresholdValue = this.Threshold;
                if (this.GaugeWidget.IsThresholdInPercent)
                    thresholdValue = this.MinTarget + (this.MaxTarget - this.MinTarget) * this.Threshold / 100;
                var previousColor = this.Color;
                // Color2 is used only when the value is strictly above the threshold; a value
                // equal to it gets Color1.
                this.Color = this.Value > thresholdValue ? GaugeWidget.Color2 : GaugeWidget.Color1;
                // An alert is raised only when the color flips and RaiseAlerts is set. On the
                // first result Color starts at its default value, so any new color counts as a
                // change.
                if (previousColor != this.Color && GaugeWidget.RaiseAlerts)
                    OperationViewModel.Instance.ShowAlertIndicator(this);
            }
            else
                this.Color = this.GaugeWidget.Color1;
            this.SetValueLabel(feature, dataSource);

            this.DisplayName = dataSource.GetWidgetDisplayName(this.GaugeWidget.DisplayField);
            this.ShowLabels = this.GaugeWidget.ShowLabels;
        }

        /// <summary>
        /// Builds the text label from the values UpdateWidget has just set; other label styles
        /// leave it empty.
        /// </summary>
        private void SetValueLabel(Graphic feature, DataSource dataSource)
        {
            this.ValueLabel = "";

            if (this.GaugeWidget.ValueLabelStyle == GaugeValueLabelStyle.Percentage)
            {
                // Example: Min 0, Max 200, Value 50 gives 25, shown as "25%". Equal targets give 0
                // rather than dividing by zero. Negative results are clamped to 0, but values
                // above 100 are not, so Value 250 shows "125%".
                double percent = this.MaxTarget - this.MinTarget != 0 ? (this.Value - this.MinTarget) / (this.MaxTarget - this.MinTarget) * 100 : 0;
                if (percent < 0)
                    percent = 0;
                this.ValueLabel = percent.ToString("F0") + StringResources.PercentSymbol;
            }
            else if (this.GaugeWidget.ValueLabelStyle == GaugeValueLabelStyle.Value)
            {
                // Shown when there is no row or the value is null.
                this.ValueLabel = "0";
                if (feature != null)
                {
                    object value;
                    if (this.GaugeWidget.Statistic == Statistic.Count)
                        value = feature.Attributes["Count"];
                    else
                    {
                        // When field metadata is found, GetValue is given it for the lookup;
                        // otherwise the lookup is by field name alone.
                        FieldInfo fieldInfo = dataSource.FindFieldInfo(this.GaugeWidget.Field);
                        if (fieldInfo != null)
                            value = feature.GetValue(dataSource, fieldInfo);
                        else
                            value = feature.GetValue(dataSource, this.GaugeWidget.Field, null);
                    }
                    // Uses the raw attribute's ToString, so the label can differ from the number
                    // held in Value.
                    this.ValueLabel = value != null ? value.ToString() : "0";
                }
            }
        }
        #endregion
    }
}
