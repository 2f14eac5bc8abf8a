using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Indicator.Config;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Indicator
{
    using Query = ESRI.ArcGIS.AppCore.Widgets.Query;
    /// <summary>
    /// Runs a statistic query on each data source update and maps the result to a colour and icon,
    /// with NoData set when there is nothing to show.
    /// </summary>
    internal class IndicatorWidgetViewModel : WidgetViewModel
    {
        private string _displayName;
        private bool _noData;
        private string _value;
        private Color _color;
        private IndicatorIcon _icon;
        private Query _query;

        public IndicatorWidgetViewModel(IndicatorWidget widget)
        {
            Widget = widget;
            Widget.PropertyChanged += Widget_PropertyChanged;
        }

        private IndicatorWidget IndicatorWidget { get { return Widget as IndicatorWidget; } }

        public string DisplayName
        {
            get { return _displayName; }
            set { SetProperty(ref _displayName, value); }
        }

        public bool NoData
        {
            get { return _noData; }
            private set { SetProperty(ref _noData, value); }
        }

        public string Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        public Color Color
        {
            get { return _color; }
            set { SetProperty(ref _color, value); }
        }

        public IndicatorIcon Icon
        {
            get { return _icon; }
            set { SetProperty(ref _icon, value); }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            CancelAndClearQuery();
        }

        public override bool CanConfigure
        {
            get { return true; }
        }

        public override bool Configure(ViewModel owner, IList<DataSource> dataSources)
        {
            var viewModel = new IndicatorDialogViewModel(dataSources, IndicatorWidget);
            var result = DialogManager.ShowDialog(viewModel, owner);
            // Cancelled or dismissed (null) results leave the running query alone. After an OK,
            // the old query is dropped so stale results from the previous settings are ignored.
            if (result.GetValueOrDefault() == false || result.HasValue == false)
                return false;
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
                var value = IndicatorWidget.DataSourceId;
                if (!String.IsNullOrEmpty(value))
                    return new[] { value };
                // With no data source chosen, the base list is returned so the widget reports no
                // dependency of its own.
                return base.DataSourceIds;
            }
        }

        public override void DataSourceUpdated(DataSource dataSource)
        {
            UpdateWidget(dataSource);
            if (!IsInitialized)
                IsInitialized = true;
            base.DataSourceUpdated(dataSource);
        }

        public override void DataSourceRemoved(DataSource dataSource)
        {
            IndicatorWidget.DataSourceId = null;
            base.DataSourceRemoved(dataSource);
        }

        private void Widget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // AreDataSourcesDefined comes from DataSourceId, so the view needs a change notice
            // when it moves.
            if (e.PropertyNameIs(() => IndicatorWidget.DataSourceId))
                NotifyPropertyChanged(() => AreDataSourcesDefined);
        }

        private void CancelAndClearQuery()
        {
            if (_query != null)
                _query.Cancel();
            _query = null;
        }

        /// <summary>
        /// async void: exceptions here are not seen by the caller. Each call cancels the previous
        /// query, so only the latest result is applied.
        /// </summary>
        private async void UpdateWidget(DataSource dataSource)
        {
            CancelAndClearQuery();
            _query = new Query();

            // Count needs no field list. Target fields are added so Variable targets can be read
            // from the same feature, without duplicates.
            if (IndicatorWidget.Statistic != Statistic.Count)
            {
                var fields = new List<String> { IndicatorWidget.Field };
                if (IndicatorWidget.TargetType1 == TargetValueType.Variable && !fields.Contains(IndicatorWidget.TargetField1))
                    fields.Add(IndicatorWidget.TargetField1);
                // TargetField2 is requested only for three-state widgets, since two-state never
                // reads it.
                if (IndicatorWidget.IndicatorType == IndicatorType.ThreeState && IndicatorWidget.TargetType2 == TargetValueType.Variable && !fields.Contains(IndicatorWidget.TargetField2))
                    fields.Add(IndicatorWidget.TargetField2);
                _query.Fields = fields.ToArray();
            }

            var result = await dataSource.ExecuteQueryStatistic(IndicatorWidget.Statistic, _query);
            // A query cancelled by a newer update or by Deactivate must not overwrite the current
            // state.
            if (result.Canceled)
                return;

            NoData = false;

            // Only a single statistic row counts as data. Zero or several rows, or a null value,
            // set NoData and keep the last colour and value.
            if (result.Features != null && result.Features.Count == 1)
            {
                Graphic feature = result.Features[0];

                object value = null;
                if (IndicatorWidget.Statistic == Statistic.Count)
                {
                    value = feature.Attributes["Count"];
                }
                else if (feature != null)
                {
                    var fieldInfo = dataSource.FindFieldInfo(IndicatorWidget.Field);
                    if (fieldInfo != null)
                        value = feature.GetValue(dataSource, fieldInfo);
                    else
                        value = feature.GetValue(dataSource, IndicatorWidget.Field, (FieldInfo)null);
                }

                if (value != null)
                {
                    Value = value.ToString();

                    // Captured before the state change so an alert fires only when the colour
                    // really changes, not on every refresh.
                    var oldColor = Color;

                    if (IndicatorWidget.IndicatorType == IndicatorType.TwoState)
                    {
                        var isTargetMet = IsTargetMet(feature);
                        Color = isTargetMet ? IndicatorWidget.Color1 : IndicatorWidget.Color2;
                        Icon = isTargetMet ? new IndicatorIcon { Icon = IndicatorWidget.Icon1 } : new IndicatorIcon { Icon = IndicatorWidget.Icon2 };
                    }
                    else
                    {
                        var threeState = GetThreeState(feature);
                        switch (threeState)
                        {
                            case IndicatorThreeState.Below:
                                Color = IndicatorWidget.Color1;
                                Icon = new IndicatorIcon { Icon = IndicatorWidget.Icon1 };
                                break;
                            case IndicatorThreeState.Between:
                                Color = IndicatorWidget.Color2;
                                Icon = new IndicatorIcon { Icon = IndicatorWidget.Icon2 };
                                break;
                            case IndicatorThreeState.Above:
                                Color = IndicatorWidget.Color3;
                                Icon = new IndicatorIcon { Icon = IndicatorWidget.Icon3 };
                                break;
                        }
                    }

                    if (IndicatorWidget.RaiseAlerts && oldColor != Color)
                        OperationViewModel.Instance.ShowAlertIndicator(this);
                }
                else
                {
                    NoData = true;
                }
            }
            else
            {
                NoData = true;
            }

            // Set on every non-cancelled result, including NoData ones.
            DisplayName = dataSource.GetWidgetDisplayName(IndicatorWidget.DisplayField);
        }

        private bool IsTargetMet(Graphic feature)
        {
            var fieldName = (IndicatorWidget.Statistic == Statistic.Count ? "Count" : IndicatorWidget.Field);
            var value = Convert.ToDouble(feature.Attributes[fieldName]);

            // Any target type other than Fixed or Variable compares against 0.
            var target1 = 0.0;
            if (IndicatorWidget.TargetType1 == TargetValueType.Fixed)
                target1 = IndicatorWidget.TargetValue1;
            else if (IndicatorWidget.TargetType1 == TargetValueType.Variable)
                target1 = Convert.ToDouble(feature.Attributes[IndicatorWidget.TargetField1]);

            var result = false;
            switch (IndicatorWidget.Comparison)
            {
                case ComparisonOperator.Equal:
                    // Exact double equality: for example 0.1+0.2 does not equal a target of 0.3.
                    result = (value == target1);
                    break;
                case ComparisonOperator.NotEqual:
                    result = (value != target1);
                    break;
                case ComparisonOperator.GreaterThan:
                    result = (value > target1);
                    break;
                case ComparisonOperator.GreaterThanEqual:
                    result = (value >= target1);
                    break;
                case ComparisonOperator.LessThan:
                    result = (value < target1);
                    break;
                case ComparisonOperator.LessThanEqual:
                    result = (value <= target1);
                    break;
            }
            return result;
        }

        private IndicatorThreeState GetThreeState(Graphic feature)
        {
            var fieldName = (IndicatorWidget.Statistic == Statistic.Count ? "Count" : IndicatorWidget.Field);
            var value = Convert.ToDouble(feature.Attributes[fieldName]);

            var target1 = 0.0;
            if (IndicatorWidget.TargetType1 == TargetValueType.Fixed)
                target1 = IndicatorWidget.TargetValue1;
            else if (IndicatorWidget.TargetType1 == TargetValueType.Variable)
                target1 = Convert.ToDouble(feature.Attributes[IndicatorWidget.TargetField1]);

            var target2 = 0.0;
            if (IndicatorWidget.TargetType2 == TargetValueType.Fixed)
                target2 = IndicatorWidget.TargetValue2;
            else if (IndicatorWidget.TargetType2 == TargetValueType.Variable)
                target2 = Convert.ToDouble(feature.Attributes[IndicatorWidget.TargetField2]);

            // Below is value < target1. Between covers target1..target2 inclusive, and Above is
            // beyond. If target2 < target1, Between can never occur; for example with targets 10
            // and 5, the value 7 is Above.
            if (value < target1)
                return IndicatorThreeState.Below;
            else if (value >= target1 && value <= target2)
                return IndicatorThreeState.Between;
            else
                return IndicatorThreeState.Above;
        }
    }
}
