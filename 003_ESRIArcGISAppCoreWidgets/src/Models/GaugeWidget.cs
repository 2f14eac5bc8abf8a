using System;
using System.Windows.Media;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
namespace ESRI.ArcGIS.AppCore.Widgets.Models    
{
    /// <summary>
    /// The Gauge widget.
    /// </summary>
    [DataContract]
    [ExportWidget(DisplayName = "Gauge", ImagePath = "gauge.png", DataSourceRequired = true, Description = "GaugeWidgetDescription")]
    internal class GaugeWidget : Widget
    {
        private string _description;
        private string _dataSourceId;
        private string _displayField;
        private string _field;
        private TargetValueType _minTargetType;
        private TargetValueType _maxTargetType;
        private double _minValue;
        private double _maxValue;
        private string _minValueField;
        private string _maxValueField;
        private Statistic _statistic;
        private GaugeValueLabelStyle _valueLabelStyle;
        private Color _color1;
        private Color _color2;
        private GaugeStyle _style;
        private bool _hasThreshold;
        private TargetValueType _thresholdTargetType;
        private double _thresholdValue;
        private bool _isThresholdInPercent;
        private string _thresholdField;
        private bool _raiseAlerts;
        private bool _showLabels;

        /// <summary>
        /// Creates a new instance of GaugeWidget.
        /// </summary>
        public GaugeWidget()
        {
            this.Type = WidgetType.GaugeWidget;

            // Defaults give a half-donut gauge averaging values over a fixed 0 to 1 range.
            this.Caption = ESRI.ArcGIS.AppCore.Widgets.Resources.Localization.StringResources.NewGauge;
            this.Style = GaugeStyle.HalfDonut;
            MinTargetType = TargetValueType.Fixed;
            MaxTargetType = TargetValueType.Fixed;
            MinValue = 0;
            MaxValue = 1;
            this.Statistic = Statistic.Average;
            ValueLabelStyle = GaugeValueLabelStyle.Value;
            Color1 = Colors.Orange;
            Color2 = Colors.Green;
            // Assigned to the field, so no change notification is raised here.
            _showLabels = false;
        }

        /// <summary>
        /// Gets or sets the description of the gauge.
        /// </summary>
        [DataMember(Name = "description")]
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value, "Description"); }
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
        /// Gets or sets the display field.
        /// </summary>
        [DataMember(Name = "displayField")]
        public string DisplayField
        {
            get { return _displayField; }
            set { SetProperty(ref _displayField, value, "DisplayField"); }
        }

        /// <summary>
        /// Gets or sets the value field.
        /// </summary>
        [DataMember(Name = "field")]
        public string Field
        {
            get { return _field; }
            set { SetProperty(ref _field, value, "Field"); }
        }

        /// <summary>
        /// Gets or sets the target type for the min value.
        /// </summary>
        [DataMember(Name = "minTargetType")]
        public TargetValueType MinTargetType
        {
            get { return _minTargetType; }
            set { SetProperty(ref _minTargetType, value, "MinTargetType"); }
        }

        /// <summary>
        /// Gets or sets the min value. Used when minValueType if Fixed.
        /// </summary>
        [DataMember(Name = "minValue")]
        public double MinValue
        {
            get { return _minValue; }
            set { SetProperty(ref _minValue, value, "MinValue"); }
        }

        /// <summary>
        /// Gets or sets the field used for min value. Used when the minValueType is Field.
        /// </summary>
        [DataMember(Name = "minValueField")]
        public string MinValueField
        {
            get { return _minValueField; }
            set { SetProperty(ref _minValueField, value, "MinValueField"); }
        }

        /// <summary>
        /// Gets or sets the target type for the max value.
        /// </summary>
        [DataMember(Name = "maxTargetType")]
        public TargetValueType MaxTargetType
        {
            get { return _maxTargetType; }
            set { SetProperty(ref _maxTargetType, value, "MaxTargetType"); }
        }

        /// <summary>
        /// Gets or sets the max value. Used when maxValueType if Fixed.
        /// </summary>
        [DataMember(Name = "maxValue")]
        public double MaxValue
        {
            get { return _maxValue; }
            set
            {
                SetProperty(ref _maxValue, value, "MaxValue");
            }
        }

        /// <summary>
        /// Gets or sets the field used for max value. Used when the maxValueType is Field.
        /// </summary>
        [DataMember(Name = "maxValueField")]
        public string MaxValueField
        {
            get { return _maxValueField; }
            set { SetProperty(ref _maxValueField, value, "MaxValueField"); }
        }

        /// <summary>
        /// Gets or sets the statistic.
        /// </summary>
        [DataMember(Name = "statistic")]
        public Statistic Statistic
        {
            get { return _statistic; }
            set { SetProperty(ref _statistic, value, "Statistic"); }
        }

        /// <summary>
        /// Gets or sets the style.
        /// </summary>
        [DataMember(Name = "style")]
        public GaugeStyle Style
        {
            get { return _style; }
            set {
                // Style starts as HalfDonut in the constructor; every other enum keeps its default
                // unless a setter is called.
                SetProperty(ref _style, value, "Style"); 
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to raise alerts.
        /// </summary>
        [DataMember(Name = "alerts")]
        public bool RaiseAlerts
        {
            get { return _raiseAlerts; }
            set { SetProperty(ref _raiseAlerts, value, "RaiseAlerts"); }
        }


        /// <summary>
        /// Gets or sets the value label style.
        /// </summary>
        [DataMember(Name = "valueLabel")]
        public GaugeValueLabelStyle ValueLabelStyle
        {
            get { return _valueLabelStyle; }
            set { SetProperty(ref _valueLabelStyle, value, "ValueLabelStyle"); }
        }

        /// <summary>
        /// Gets or sets the first color.
        /// </summary>
        [DataMember(Name = "color1")]
        public Color Color1
        {
            get { return _color1; }
            set { SetProperty(ref _color1, value, "Color1"); }
        }

        /// <summary>
        /// Gets or sets the second color.
        /// </summary>
        [DataMember(Name = "color2")]
        public Color Color2
        {
            get { return _color2; }
            set { SetProperty(ref _color2, value, "Color2"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the threshold is enabled.
        /// </summary>
        [DataMember(Name = "hasThreshold")]
        public bool HasThreshold
        {
            get { return _hasThreshold; }
            set { SetProperty(ref _hasThreshold, value, "HasThreshold"); }
        }

        /// <summary>
        /// Gets or sets the type of the threshold.
        /// </summary>
        [DataMember(Name = "thresholdTargetType")]
        public TargetValueType ThresholdTargetType
        {
            get { return _thresholdTargetType; }
            set { SetProperty(ref _thresholdTargetType, value, "ThresholdTargetType"); }
        }

        /// <summary>
        /// Gets or sets the threshold value.
        /// </summary>
        [DataMember(Name = "thresholdValue")]
        public double ThresholdValue
        {
            get { return _thresholdValue; }
            set { SetProperty(ref _thresholdValue, value, "ThresholdValue"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the threshold is in percent.
        /// </summary>
        [DataMember(Name = "isThresholdInPercent")]
        public bool IsThresholdInPercent
        {
            get { return _isThresholdInPercent; }
            set { SetProperty(ref _isThresholdInPercent, value, "IsThresholdInPercent"); }
        }

        /// <summary>
        /// Gets or sets the threshold field name.
        /// </summary>
        [DataMember(Name = "thresholdField")]
        public string ThresholdField
        {
            get { return _thresholdField; }
            set { SetProperty(ref _thresholdField, value, "ThresholdField"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the labels.
        /// </summary>
        [DataMember(Name = "showLabels")]
        public bool ShowLabels { get { return _showLabels; } set { SetProperty(ref _showLabels, value, "ShowLabels"); }}
    }
}
