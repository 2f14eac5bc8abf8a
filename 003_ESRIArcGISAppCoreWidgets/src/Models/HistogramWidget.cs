using System.Windows.Media;
using System.Runtime.Serialization;
using System.Collections.Generic;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    /// <summary>
    /// The histogram widget.
    /// </summary>
    [DataContract(Name = "histogramWidget")]
    [ExportWidget(DisplayName = "Histogram", ImagePath = "histogram.png", DataSourceRequired = true, Description = "HistogramWidgetDescription")]
    internal class HistogramWidget : Widget
    {
        private string _dataSourceId;
        private string _description;
        private string _field;
        private int _intervalCount;
        private bool _useProportionalValues;
        private Color _color;
        private BarChartAxisValue _minValue;
        private BarChartAxisValue _maxValue;
        private bool _showTicks;
        private List<FeatureAction> _featureActions;
        private FeatureAction _clickFeatureAction;

        /// <summary>
        /// Creates a new instance of HistogramWidget.
        /// </summary>
        public HistogramWidget()
        {
            Type = WidgetType.HistogramWidget;

            Caption = ESRI.ArcGIS.AppCore.Widgets.Resources.Localization.StringResources.NewHistogram;
            // With this default the field's value range is split into 5 intervals.
            IntervalCount = 5;
            // The default bar color is opaque, with RGB 79, 129, 189.
            Color = Color.FromArgb(255, 79, 129, 189);
        }

        /// <summary>
        /// Gets the data source Id.
        /// </summary>
        [DataMember(Name = "dataSourceId")]
        public string DataSourceId
        {
            get { return _dataSourceId; }
            set { SetProperty(ref _dataSourceId, value, "DataSourceId"); }
        }

        /// <summary>
        /// Gets or sets the description of the widget.
        /// </summary>
        [DataMember(Name = "description")]
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value, "Description"); }
        }

        /// <summary>
        /// Gets or sets the field.
        /// </summary>
        [DataMember(Name = "field")]
        public string Field
        {
            get { return _field; }
            set { SetProperty(ref _field, value, "Field"); }
        }

        /// <summary>
        /// Gets or sets the value of the interval count.
        /// </summary>
        [DataMember(Name = "intervalCount")]
        public int IntervalCount
        {
            get { return _intervalCount; }
            set { SetProperty(ref _intervalCount, value, "IntervalCount"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use proportional values.
        /// </summary>
        [DataMember(Name = "useProportionalValues")]
        public bool UseProportionalValues
        {
            get { return _useProportionalValues; }
            set { SetProperty(ref _useProportionalValues, value, "UseProportionalValues"); }
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        [DataMember(Name = "color")]
        public Color Color
        {
            get { return _color; }
            set { SetProperty(ref _color, value, "Color"); }
        }

        /// <summary>
        /// Gets or sets the min axis value.
        /// </summary>
        [DataMember(Name = "minValue")]
        public BarChartAxisValue MinValue
        {
            get { return _minValue; }
            set { SetProperty(ref _minValue, value, "MinValue"); }
        }

        /// <summary>
        /// Gets or sets the max axis value.
        /// </summary>
        [DataMember(Name = "maxValue")]
        public BarChartAxisValue MaxValue
        {
            get { return _maxValue; }
            set { SetProperty(ref _maxValue, value, "MaxValue"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show ticks.
        /// </summary>
        [DataMember(Name = "showTicks")]
        public bool ShowTicks
        {
            get { return _showTicks; }
            set { SetProperty(ref _showTicks, value, "ShowTicks"); }
        }

        /// <summary>
        /// Gets or sets the display field.
        /// </summary>
        [DataMember(Name = "displayField")]
        public string DisplayField { get; set; }

        /// <summary>
        /// Gets or sets the custom FeatureActions.
        /// </summary>
        [DataMember(Name = "featureActions")]
        public List<FeatureAction> FeatureActions
        {
            get { return _featureActions; }
            set { SetProperty(ref _featureActions, value, "FeatureActions"); }
        }

        /// <summary>
        /// Gets or sets the click feature action.
        /// </summary>
        [DataMember(Name = "clickFeatureAction")]
        public FeatureAction ClickFeatureAction
        {
            get { return _clickFeatureAction; }
            set { SetProperty(ref _clickFeatureAction, value, "ClickFeatureAction"); }
        }

        internal HistogramWidget Clone()
        {
            HistogramWidget clone = new HistogramWidget();
            CopyTo(clone);
            return clone;
        }

        internal void CopyTo(HistogramWidget target)
        {
            // Every member of this class is copied here, so a new member must be added to keep
            // clones complete.
            target.Caption = Caption;
            target.Color = this.Color;
            target.DataSourceId = this.DataSourceId;
            target.Description = this.Description;
            target.DisplayField = DisplayField;
            target.Field = this.Field;
            target.IntervalCount = this.IntervalCount;
            target.ShowTicks = this.ShowTicks;
            target.UseProportionalValues = this.UseProportionalValues;
            // The list and action objects are shared with the target, not copied, so editing one
            // widget's actions also changes the other's.
            target.FeatureActions = this.FeatureActions;
            target.ClickFeatureAction = this.ClickFeatureAction;
            // The axis values are copied into new objects, so changing the clone's bounds leaves
            // the source untouched; null stays null.
            target.MaxValue = this.MaxValue != null ? new BarChartAxisValue { Type = this.MaxValue.Type, Value = this.MaxValue.Value} : null;
            target.MinValue = this.MinValue != null ? new BarChartAxisValue { Type = this.MinValue.Type, Value = this.MinValue.Value } : null;
        }
    }
}
