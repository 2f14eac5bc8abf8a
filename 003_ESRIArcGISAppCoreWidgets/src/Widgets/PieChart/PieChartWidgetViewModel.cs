/*
 * Turns a data source into pie chart slices for a pie chart widget and keeps the widget's feature
 * action wrappers in step with its settings. The constructor subscribes to the widget's
 * PropertyChanged and builds the wrappers. Each data source update goes through UpdateChartData,
 * which cancels any pending query and dispatches on DisplayType to one of three async builders.
 * Each builder queries the data source, stops if the result reports cancellation, colors the
 * slices from a ColorRamp and stores them in ChartData. The shared _query field lets new updates,
 * setting changes, Configure and Deactivate cancel a query still in flight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.PieChart.Config;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.PieChart
{
    using Query = ESRI.ArcGIS.AppCore.Widgets.Query;

    /// <summary>
    /// Pie chart widget view model 
    /// </summary>
    internal class PieChartWidgetViewModel : WidgetViewModel
    {
        /// <summary>
        /// Slices last built. Null means nothing to draw: settings were incomplete, the query
        /// produced no slices, or the data source was removed.
        /// </summary>
        private IEnumerable<ChartDataElementViewModel> _chartData;
        private string _displayName;
        /// <summary>
        /// Query issued by the most recent builder run. CancelAndClearQuery cancels it and resets
        /// it to null, so it is null whenever no query has been started since the last cancel.
        /// </summary>
        private Query _query;
        /// <summary>
        /// Each slice receives the negation of this flag as its second constructor argument, so
        /// preview slices get false.
        /// </summary>
        private bool _isPreview;
        
        /// <summary>
        /// Constructor 
        /// </summary>
        public PieChartWidgetViewModel(PieChartWidget widget, bool isPreview)
        {
            Widget = widget;
            // Subscribing here lets later edits to feature actions or chart settings rebuild the
            // wrappers or cancel the pending query.
            Widget.PropertyChanged += Widget_PropertyChanged;
            _isPreview = isPreview;
            // The handler reacts only to changes, so the wrappers for the actions already set on
            // the widget are built here once.
            FindFeatureActions();
            FindClickFeatureAction();
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        public PieChartWidgetViewModel(PieChartWidget widget)
            : this(widget, false)
        {
        }

        /// <summary>
        /// Pie chart widget 
        /// </summary>
        public PieChartWidget PieChartWidget
        {
            // The constructors store a PieChartWidget in Widget, so this cast succeeds unless
            // Widget is later replaced with another type.
            get { return Widget as PieChartWidget; }
        }

        /// <summary>
        /// Wrappers around the feature action ViewModels
        /// </summary>
        public List<FeatureActionViewModel> FeatureActions { get; private set; }
        /// <summary>
        /// Wrapper for the widget's click action, or null when it has none. Every slice built
        /// afterwards receives it along with FeatureActions.
        /// </summary>
        public FeatureActionViewModel ClickFeatureAction { get; private set; }

        /// <summary>
        /// Chart data 
        /// </summary>
        public IEnumerable<ChartDataElementViewModel> ChartData 
        {
            get { return _chartData; }
            private set { SetProperty(ref _chartData, value, "ChartData"); }
        }

        /// <summary>
        /// Display name 
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
            internal set { SetProperty(ref _displayName, value, "DisplayName"); }
        }

        /// <summary>
        /// Gets whether this widget consumes data sources 
        /// </summary>
        public override bool IsDataSourceConsumer
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the data source IDs required by this widget 
        /// </summary>
        public override string[] DataSourceIds
        {
            get
            {
                // This widget uses at most one data source. A null or empty id falls back to the
                // base implementation.
                if (!String.IsNullOrEmpty(PieChartWidget.DataSourceId))
                {
                    return new[] { PieChartWidget.DataSourceId };
                }

                return base.DataSourceIds;
            }
        }

        /// <summary>
        /// Consumes updated data source and updates the chart data
        /// </summary>
        public override void DataSourceUpdated(DataSource dataSource)
        {
            // The builders are async void, so this call returns once the query has started.
            // ChartData is set later, after IsInitialized is already true and the base class has
            // been notified.
            UpdateChartData(dataSource);

            if (!IsInitialized)
            {
                IsInitialized = true;
            }

            base.DataSourceUpdated(dataSource);
        }

        /// <summary>
        /// Clears any cached data from removed data source
        /// </summary>
        public override void DataSourceRemoved(DataSource dataSource)
        {
            // If the widget reports this change, Widget_PropertyChanged re-notifies
            // AreDataSourcesDefined.
            PieChartWidget.DataSourceId = null;
            ChartData = null;
            base.DataSourceRemoved(dataSource);
        }

        /// <summary>
        /// Cancel existing query 
        /// </summary>
        public override void Deactivate()
        {
            CancelAndClearQuery();
            base.Deactivate();
        }

        /// <summary>
        /// Gets whether widget can be configured 
        /// </summary>
        public override bool CanConfigure
        {
            get { return true; }
        }

        /// <summary>
        /// Configures chart widget 
        /// </summary>
        public override bool Configure(ViewModel owner, IList<DataSource> dataSources)
        {
            var vm = new PieChartDialogViewModel(dataSources, PieChartWidget);
            // ShowDialog returns a nullable bool. Both null and false count as a cancel, and the
            // widget is left unchanged.
            var showDialog = DialogManager.ShowDialog(vm, owner);

            // Check for cancel 
            if (showDialog == null || !showDialog.Value)
            {
                return false;
            }

            // Cancels a query started under the old settings before the dialog's settings are
            // copied onto the widget.
            CancelAndClearQuery();
            vm.PreviewPieChartWidget.CopyTo(PieChartWidget);
            return true;
        }

        /// <summary>
        /// Gets widget extensions 
        /// </summary>
        public override object[] Extensions
        {
            get
            {
                // Custom actions contribute their adapter's action and add-in actions their add-in
                // id; any other action is added as itself. List actions come first, then the click
                // action. For example, a custom and a plain list action with an add-in click
                // action give [adapter action, plain action, add-in id].
                List<object> extensions = new List<object>();
                // Add any extensions that come from the FeatureActions property
                if (PieChartWidget.FeatureActions != null)
                {
                    foreach (FeatureAction fa in PieChartWidget.FeatureActions)
                    {
                        if (fa is CustomAction)
                        {
                            extensions.Add(((CustomAction)fa).Adapter.Action);
                        }
                        else if (fa is AddinAction)
                        {
                            extensions.Add(((AddinAction) fa).AddinId);
                        }
                        else
                        {
                            extensions.Add(fa);
                        }
                    }
                }

                // Add anything from ClickFeatureAction
                if (PieChartWidget.ClickFeatureAction != null)
                {
                    if (PieChartWidget.ClickFeatureAction is CustomAction)
                    {
                        extensions.Add(((CustomAction)PieChartWidget.ClickFeatureAction).Adapter.Action);
                    }
                    else if (PieChartWidget.ClickFeatureAction is AddinAction)
                    {
                        extensions.Add(((AddinAction)PieChartWidget.ClickFeatureAction).AddinId);
                    }
                    else
                    {
                        extensions.Add(PieChartWidget.ClickFeatureAction);
                    }
                }

                // When there are no actions, the result is a zero-length array, never null.
                if (extensions.Count > 0)
                {
                    return extensions.ToArray();
                }

                return new object[] {};
            }
        }

        /// <summary>
        /// Handles widget property changed 
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void Widget_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Property changes are handled in four branches. Feature action changes rebuild the
            // list wrappers, click action changes rebuild the click wrapper, and settings that
            // shape the query only cancel the pending query. This handler does not rebuild the
            // chart; new slices come from the next DataSourceUpdated. Any other property is
            // ignored.
            if (e.PropertyNameIs(() => PieChartWidget.FeatureActions))
            {
                FindFeatureActions();
            }
            else if (e.PropertyNameIs(() => PieChartWidget.ClickFeatureAction))
            {
                FindClickFeatureAction();
            }
            else if (e.PropertyNameIs(() => PieChartWidget.DisplayType) ||
                    e.PropertyNameIs(() => PieChartWidget.Fields) ||
                    e.PropertyNameIs(() => PieChartWidget.Statistic) ||
                    e.PropertyNameIs(() => PieChartWidget.SortField) ||
                    e.PropertyNameIs(() => PieChartWidget.SortOrder) ||
                    e.PropertyNameIs(() => PieChartWidget.Cutoff) ||
                    e.PropertyNameIs(() => PieChartWidget.LabelField))
            {
                CancelAndClearQuery();
            }
            else if (e.PropertyNameIs(() => PieChartWidget.DataSourceId))
            {
                NotifyPropertyChanged(() => AreDataSourcesDefined);
            }
        }

        /// <summary>
        /// Cancels and clears any cached or in-progress query 
        /// </summary>
        private void CancelAndClearQuery()
        {
            // A second call finds _query null and does nothing.
            if (_query != null)
            {
                _query.Cancel();
            }

            _query = null;
        }

        #region Chart Data

        /// <summary>
        /// Updates chart data 
        /// </summary>
        private void UpdateChartData(DataSource dataSource)
        {
            CancelAndClearQuery();

            // Any display type other than the three below leaves ChartData as it was, although the
            // pending query has already been cancelled.
            switch (PieChartWidget.DisplayType)
            {
                default:
                    return;
                case ChartDisplayType.Attributes:
                    UpdateAttributeChartData(dataSource);
                    return;
                case ChartDisplayType.Features:
                    UpdateFeaturesChartData(dataSource);
                    return;
                case ChartDisplayType.UniqueValues:
                    UpdateUniqueValuesChartData(dataSource);
                    return;
            }
        }

        /// <summary>
        /// Updates chart data using attributes 
        /// </summary>
        /// <param name="dataSource">Data source</param>
        private async void UpdateAttributeChartData(DataSource dataSource)
        {
            // No fields 
            if (PieChartWidget.Fields == null || PieChartWidget.Fields.Length < 1 || PieChartWidget.Cutoff < 1 || PieChartWidget.Colors == null)
            {
                // Requires at least one field, a cutoff of at least 1 and a color list. Otherwise
                // the chart is cleared and no query runs.
                ChartData = null;
                return;
            }

            // Query feature
            _query = new Query 
            {
                ReturnGeometry = false,  
            };

            // The code below expects the statistic result to be a single row with one attribute
            // per requested field.
            _query.Fields = PieChartWidget.Fields;
            // While awaiting, _query may be cancelled or replaced by another update. A cancelled
            // result ends this run without touching ChartData.
            QueryResult result = await dataSource.ExecuteQueryStatistic(PieChartWidget.Statistic, _query);

            // Listen for cancel 
            if (result.Canceled)
            {
                return;
            }

            List<ChartDataElementViewModel> dataElements = new List<ChartDataElementViewModel>();
            // Any row count other than one produces no slices, so ChartData becomes null.
            if (result.Features != null && result.Features.Count == 1)
            {
                ColorRamp ramp = new ColorRamp()
                {
                    Colors = new List<Color>(PieChartWidget.Colors ),
                    SaturationDelta = 20,
                };

                // The ramp holds one color per configured field, but currentColor advances only
                // for fields with a non-null value. For fields A, B and C where B is null, A gets
                // colors[0] and C gets colors[1].
                List<Color> colors = ramp.CreateUniqueRamp(PieChartWidget.Fields.Count(), 255);

                int currentColor = 0;
                var graphic = result.Features[0];
                foreach (string field in PieChartWidget.Fields)
                {
                    if (graphic.Attributes[field] != null)
                    {
                        // The data source's label for the field serves as both the slice key and
                        // its label.
                        string key = dataSource.GetFieldLabel(field);
                        double value = Convert.ToDouble(graphic.Attributes[field]);

                        ChartDataElement dataElement = new ChartDataElement
                        {
                            Key = key,
                            Value = value,
                            Label = key,
                            Color = colors[currentColor++],
                        };

                        dataElements.Add(new ChartDataElementViewModel(dataElement, !_isPreview,PieChartWidget.DataSourceId, ClickFeatureAction, FeatureActions));
                    }
                }
            }

            // An empty list is stored as null, so the view sees a single "no data" value.
            ChartData = dataElements.Count > 0 ? dataElements : null;
            DisplayName = dataSource.GetWidgetDisplayName(PieChartWidget.DisplayField);
        }

        /// <summary>
        /// Create the query for the pie chart based on selected features 
        /// </summary>
        /// <param name="dataSource">Data source</param>
        private Query CreateFeaturesQuery(DataSource dataSource)
        {
            // Return fields 
            List<string> outFields = new List<string>();

            // Output fields are, in order: the object id, every configured field, the label field
            // and the type id field. Only the label and type id fields are checked for duplicates
            // before they are added.
            if (!string.IsNullOrEmpty(dataSource.ObjectIdField))
            {
                outFields.Add(dataSource.ObjectIdField);
            }

            foreach (var field in PieChartWidget.Fields)
            {
                outFields.Add(field);
            }

            if (!String.IsNullOrEmpty(PieChartWidget.LabelField) && !outFields.Contains(PieChartWidget.LabelField))
            {
                outFields.Add(PieChartWidget.LabelField);
            }

            if (dataSource.FeatureLayer != null && !String.IsNullOrEmpty(dataSource.FeatureLayer.LayerInfo.TypeIdField) &&
                !outFields.Contains(dataSource.FeatureLayer.LayerInfo.TypeIdField))
            {
                outFields.Add(dataSource.FeatureLayer.LayerInfo.TypeIdField);
            }

            // Sorting is requested only when a sort field is set. Otherwise no sort order is
            // passed.
            if (!String.IsNullOrEmpty(PieChartWidget.SortField))
            {
                return new Query
                {
                    SortField = PieChartWidget.SortField,
                    SortOrder = PieChartWidget.SortOrder,
                    Fields = outFields.ToArray(),
                    ReturnGeometry = false,
                };
            }

            return new Query
            {
                Fields = outFields.ToArray(),
                ReturnGeometry = false,
            };
        }

        /// <summary>
        /// Updates chart data using features 
        /// </summary>
        /// <param name="dataSource">Data source</param>
        private async void UpdateFeaturesChartData(DataSource dataSource)
        {
            // No fields 
            if (PieChartWidget.Fields == null || PieChartWidget.Fields.Length < 1 || PieChartWidget.Cutoff < 1 || PieChartWidget.Colors == null)
            {
                ChartData = null;
                return;
            }

            _query = CreateFeaturesQuery(dataSource);
            QueryResult result = await dataSource.ExecuteQuery(_query);

            // Listen for cancel 
            if (result.Canceled)
            {
                return;
            }

            List<ChartDataElementViewModel> dataElements = new List<ChartDataElementViewModel>();
            if (result.Features != null)
            {
                // In this mode only the first configured field is charted, with one slice per
                // returned feature.
                string fieldName = PieChartWidget.Fields[0];
                bool hasObjectId = !String.IsNullOrEmpty(dataSource.ObjectIdField);
                ColorRamp ramp = new ColorRamp()
                {
                    Colors = new List<Color>(PieChartWidget.Colors),
                };

                // One color per feature, so the index below is always within range.
                List<Color> colors = ramp.CreateUniqueRamp(result.Features.Count(), 255);
                int currentColor = 0;

                foreach (var graphic in result.Features)
                {
                    // The key is the feature's object id when the data source has an object id
                    // field. Otherwise it is the running index, so three features give keys "0",
                    // "1" and "2".
                    string key = hasObjectId ? graphic.Attributes[dataSource.ObjectIdField].ToString() : currentColor.ToString();
                    double value = Convert.ToDouble(graphic.Attributes[fieldName]);

                    // Label text comes from the label field's value, formatted by the helper
                    // overload.
                    string keyLabel = GetKeyLabel(dataSource, graphic, PieChartWidget.LabelField);
                    ChartDataElement dataElement = new ChartDataElement
                    {
                        Key = key,
                        Value = value,
                        Label = keyLabel,
                        Color = colors[currentColor],
                        HasValue = graphic.Attributes.ContainsKey(fieldName) && graphic.Attributes[fieldName] != null,
                        Graphics = new List<Graphic> { graphic }
                    };

                    dataElements.Add(new ChartDataElementViewModel(dataElement, !_isPreview, PieChartWidget.DataSourceId, ClickFeatureAction, FeatureActions));
                    currentColor++;
                }
            }

            ChartData = dataElements.Count > 0 ? dataElements : null;
            DisplayName = dataSource.GetWidgetDisplayName(PieChartWidget.DisplayField);
        }

        /// <summary>
        /// Gets a single label to display for a feature
        /// </summary>
        /// <param name="dataSource">Data source</param>
        /// <param name="feature">Feature</param>
        /// <param name="labelField">Label field</param>
        private string GetKeyLabel(DataSource dataSource, Graphic feature, string labelField)
        {
            // The label field's value is turned into a string, with null kept as null, then passed
            // to the field-aware overload.
            object value = feature.GetValue(dataSource, labelField);
            string key = (value != null) ? value.ToString() : null;
            return GetKeyLabel(dataSource, labelField, key);
        }

        /// <summary>
        /// Create the query for the pie chart based on unique values
        /// </summary>
        /// <param name="dataSource">Data source</param>
        private Query CreateUniqueValuesQuery(DataSource dataSource)
        {
            // Return fields 
            List<string> outFields = new List<string>(PieChartWidget.Fields);

            // Type id and object id fields are added only when the data source has a feature
            // layer. Unlike features mode, geometry is returned, so the graphics stored in slices
            // carry shapes.
            if (dataSource.FeatureLayer != null)
            {
                if (!String.IsNullOrEmpty(dataSource.FeatureLayer.LayerInfo.TypeIdField) &&
                    !outFields.Contains(dataSource.FeatureLayer.LayerInfo.TypeIdField))
                {
                    outFields.Add(dataSource.FeatureLayer.LayerInfo.TypeIdField);
                }

                if (!String.IsNullOrEmpty(dataSource.FeatureLayer.LayerInfo.ObjectIdField) &&
                    !outFields.Contains(dataSource.FeatureLayer.LayerInfo.ObjectIdField))
                {
                    outFields.Add(dataSource.FeatureLayer.LayerInfo.ObjectIdField);
                }
            }

            return new Query
            {
                Fields = outFields.ToArray(),
                ReturnGeometry = true,
            };
        }

        /// <summary>
        /// Updates chart data to display unique values per field in data source 
        /// </summary>
        /// <param name="dataSource">Data source</param>
        private async void UpdateUniqueValuesChartData(DataSource dataSource)
        {
            // No fields, cutoff or colors set 
            if (PieChartWidget.Fields == null || PieChartWidget.Fields.Length < 1 || PieChartWidget.Cutoff < 1 || PieChartWidget.Colors == null)
            {
                ChartData = null;
                return;
            }

            _query = CreateUniqueValuesQuery(dataSource);
            QueryResult result = await dataSource.ExecuteQuery(_query);

            // Listen for cancel 
            if (result.Canceled)
            {
                return;
            }

            // An empty or missing result clears the chart rather than keeping the old slices.
            if (result.Features == null || result.Features.Count == 0)
            {
                ChartData = null;
                return;
            }

            string fieldName = PieChartWidget.Fields[0];
            // GroupBy keeps first-appearance order, so the cutoff keeps the first N distinct
            // values in query order, not the largest. With cutoff 2 and values X, Y, X, Z, W, the
            // slices are X=2, Y=1 and Other=2.
            var groups = result.Features.GroupBy(r => r.GetValue(dataSource, fieldName));
            ColorRamp ramp = new ColorRamp
            {
                Colors = new List<Color>(PieChartWidget.Colors),
                SaturationDelta = 20,
            };
            // One color per group. Only indexes up to Cutoff are read, because groups beyond the
            // first overflow reuse the Other slice.
            List<Color> colors = ramp.CreateUniqueRamp(groups.Count(), 255);

            List<ChartDataElementViewModel> dataElements = new List<ChartDataElementViewModel>();

            ChartDataElement otherDataElement = null;
            int currentColor = 0;

            foreach (var group in groups)
            {   // Add first N groups 
                // currentColor counts the groups processed so far and also serves as the cutoff
                // counter.
                if (currentColor < PieChartWidget.Cutoff)
                {
                    // A null group value is keyed by the localized null string, so features
                    // lacking the value still form one slice.
                    string key = group.Key != null ? group.Key.ToString() : StringResources.Null;
                    string keyLabel = GetKeyLabel(dataSource, fieldName, key);

                    ChartDataElement dataElement = new ChartDataElement
                    {
                        Key = key,
                        Label = keyLabel,
                        Value = group.Count(),
                        Color = colors[currentColor],
                    };

                    dataElement.Graphics = new List<Graphic>();
                    foreach (var graphic in group)
                    {
                        dataElement.Graphics.Add(graphic);
                    }
                    
                    dataElements.Add(new ChartDataElementViewModel(dataElement, !_isPreview, PieChartWidget.DataSourceId, ClickFeatureAction, FeatureActions));
                }
                else
                {   // Add in everything else under other 
                    // The Other slice is created from the first group past the cutoff, takes that
                    // group's color, and holds only that group's graphics. Later groups add only
                    // to its Value; in the earlier example, Other holds Z's feature but counts 2.
                    if (otherDataElement == null)
                    {
                        string key = StringResources.Other;
                        string keyLabel = GetKeyLabel(dataSource, fieldName, key);

                        otherDataElement = new ChartDataElement()
                        {
                            Key = key,
                            Label = keyLabel,
                            Color = colors[currentColor],
                        };
                        otherDataElement.Graphics = new List<Graphic>();
                        foreach (var graphic in group)
                        {
                            otherDataElement.Graphics.Add(graphic);
                        }

                        dataElements.Add(new ChartDataElementViewModel(otherDataElement, !_isPreview, PieChartWidget.DataSourceId, ClickFeatureAction, FeatureActions));
                    }

                    otherDataElement.Value += group.Count();
                }

                currentColor++;
            }

            // Unlike the other two modes, this mode does not update DisplayName.
            ChartData = dataElements.Count > 0 ? dataElements : null;
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Gets a single label to display for a feature
        /// </summary>
        /// <param name="dataSource">Data source</param>
        /// <param name="fieldName">Field name</param>
        /// <param name="key">Key</param>
        private string GetKeyLabel(DataSource dataSource, string fieldName, string key)
        {
            // For a numeric field found on the data source, the label is formatted with the
            // field's display name and the key. For any other field, including one that is not
            // found, the key is returned unchanged. This also applies to the Other key.
            Field field = dataSource.FindField(fieldName);
            if (field != null && field.IsNumeric())
            {
                return String.Format(StringResources.LabelValueFormat, field.GetDisplayName(), key);
            }

            return key;
        }

        #endregion 

        /// <summary>
        /// Rebuilds the IEnumerable of FeatureActions
        /// </summary>
        private void FindFeatureActions()
        {
            // Rebuilds the wrapper list from the widget's actions. Slices built after this call
            // receive the new list.
            FeatureActions = Widgets.Common.Util.FindFeatureActions(PieChartWidget.FeatureActions);
        }

        /// <summary>
        /// Rebuilds the ClickFeatureAction
        /// </summary>
        private void FindClickFeatureAction()
        {
            if (PieChartWidget.ClickFeatureAction != null)
            {
                // A wrapper view model is built around the widget's click action so it can be
                // handed to each slice.
                ClickFeatureAction = WrapperFactory.CreateWrapper<FeatureActionViewModel>(PieChartWidget.ClickFeatureAction);
            }
            else
            {
                ClickFeatureAction = null;
            }
        }
    }
}
