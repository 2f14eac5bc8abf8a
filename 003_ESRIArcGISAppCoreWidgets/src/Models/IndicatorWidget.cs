/*
 * Holds an indicator widget's settings as serializable properties, grouped into a data source and
 * field selection, a Statistic choice, an alerts flag, an indicator type and comparison operator,
 * two target slots, three icon and color slots, and leading and trailing text. The constructor
 * presets only some of these values. Every other property starts at its type default: null
 * strings, zero targets and false alerts. Each setter stores through SetProperty from the Widget
 * base, and each DataMember name fixes the key the value is serialized under.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using Common = ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    /// <summary>
    /// DataSourceRequired is set on the export. DataContract has no Name here, so the contract name
    /// defaults to the class name, unlike LegendWidget, which names its contract explicitly.
    /// </summary>
    [ExportWidget(DisplayName = "Indicator", Description = "IndicatorWidgetDescription", ImagePath = "indicator.png", DataSourceRequired = true)]
    [DataContract]
    class IndicatorWidget : Widget
    {
        private string _dataSourceId;
        private string _description;
        private string _displayField;
        private string _field;
        private Statistic _statistic;
        private bool _raiseAlerts;
        private IndicatorType _indicatorType;
        private IndicatorIconType _icon1;
        private IndicatorIconType _icon2;
        private IndicatorIconType _icon3;
        private ComparisonOperator _comparison;
        /// <summary>
        /// The two target slots run in parallel. Each pairs a TargetValueType with a numeric value
        /// and a field name, and slot 1 uses the fields ending in 1, slot 2 those ending in 2.
        /// </summary>
        private Common.TargetValueType _targetType1;
        private Common.TargetValueType _targetType2;
        private double _targetValue1;
        private double _targetValue2;
        private string _targetField1;
        private string _targetField2;
        /// <summary>
        /// The three color slots line up with the three icon slots by number.
        /// </summary>
        private Color _color1;
        private Color _color2;
        private Color _color3;
        private string _leadingText;
        private string _trailingText;

        /// <summary>
        /// These presets apply only to instances built by this constructor.
        /// </summary>
        public IndicatorWidget()
        {
            Type = WidgetType.IndicatorWidget;
            // Slot 1 starts as green with an up arrow, and slots 2 and 3 as red with a down arrow.
            IndicatorType = IndicatorType.TwoState;
            Color1 = Colors.Green;
            Color2 = Colors.Red;
            // Color3 and Icon3 start equal to Color2 and Icon2, so slot 3 looks like slot 2 until
            // one of them is changed.
            Color3 = Colors.Red;
            Icon1 = IndicatorIconType.UpArrow;
            Icon2 = IndicatorIconType.DownArrow;
            Icon3 = IndicatorIconType.DownArrow;
            // Average and GreaterThanEqual are the only analysis presets. TargetValue1 and
            // TargetValue2 stay 0 and the target fields stay null until they are assigned.
            Statistic = Statistic.Average;
            Comparison = ComparisonOperator.GreaterThanEqual;
            // The caption comes from the localized string resources, so its text follows whatever
            // culture those resources resolve for.
            Caption = StringResources.NewIndicator;
        }

        /// <summary>
        /// Every serialized key is an explicit camelCase Name. Renaming a C# property leaves stored
        /// data readable, but editing a Name string changes the key that is written and looked up.
        /// </summary>
        [DataMember(Name = "description")]
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        [DataMember(Name = "dataSourceId")]
        public string DataSourceId
        {
            get { return _dataSourceId; }
            set { SetProperty(ref _dataSourceId, value); }
        }

        [DataMember(Name = "displayField")]
        public string DisplayField
        {
            get { return _displayField; }
            set { SetProperty(ref _displayField, value); }
        }

        [DataMember(Name = "field")]
        public string Field
        {
            get { return _field; }
            set { SetProperty(ref _field, value); }
        } 

        [DataMember(Name = "statistic")]
        public Statistic Statistic
        {
            get { return _statistic; }
            set { SetProperty(ref _statistic, value); }
        } 

        /// <summary>
        /// The key is alerts rather than raiseAlerts, so stored data and any reader must use the
        /// shorter name.
        /// </summary>
        [DataMember(Name = "alerts")]
        public bool RaiseAlerts
        {
            get { return _raiseAlerts; }
            set { SetProperty(ref _raiseAlerts, value); }
        } 

        [DataMember(Name = "indicatorType")]
        public IndicatorType IndicatorType
        {
            get { return _indicatorType; }
            set { SetProperty(ref _indicatorType, value); }
        } 

        [DataMember(Name = "icon1")]
        public IndicatorIconType Icon1
        {
            get { return _icon1; }
            set { SetProperty(ref _icon1, value); }
        } 

        [DataMember(Name = "icon2")]
        public IndicatorIconType Icon2
        {
            get { return _icon2; }
            set { SetProperty(ref _icon2, value); }
        } 

        [DataMember(Name = "icon3")]
        public IndicatorIconType Icon3
        {
            get
            {
                return _icon3;
            }
            set { 
                SetProperty(ref _icon3, value); 
            }
        }

        [DataMember(Name = "comparison")]
        public ComparisonOperator Comparison
        {
            get { return _comparison; }
            set { SetProperty(ref _comparison, value); }
        }

        [DataMember(Name = "targetType1")]
        public Common.TargetValueType TargetType1
        {
            get { return _targetType1; }
            set { SetProperty(ref _targetType1, value); }
        } 

        /// <summary>
        /// Because this is a double, an unassigned target reads as 0 rather than as an absent
        /// value, so 0 cannot be told apart from never set.
        /// </summary>
        [DataMember(Name = "targetValue1")]
        public double TargetValue1
        {
            get { return _targetValue1; }
            set { SetProperty(ref _targetValue1, value); }
        } 

        [DataMember(Name = "targetField1")]
        public string TargetField1
        {
            get { return _targetField1; }
            set { SetProperty(ref _targetField1, value); }
        } 

        [DataMember(Name = "targetType2")]
        public Common.TargetValueType TargetType2
        {
            get { return _targetType2; }
            set { SetProperty(ref _targetType2, value); }
        } 

        [DataMember(Name = "targetValue2")]
        public double TargetValue2
        {
            get { return _targetValue2; }
            set { SetProperty(ref _targetValue2, value); }
        } 

        /// <summary>
        /// TargetField2 is serialized even when TargetType2 would not use a field, so both the
        /// value and the field of a slot always travel together.
        /// </summary>
        [DataMember(Name = "targetField2")]
        public string TargetField2
        {
            get { return _targetField2; }
            set { SetProperty(ref _targetField2, value); }
        }

        [DataMember(Name = "color1")]
        public Color Color1
        {
            get { return _color1; }
            set { SetProperty(ref _color1, value); }
        } 

        [DataMember(Name = "color2")]
        public Color Color2
        {
            get { return _color2; }
            set { SetProperty(ref _color2, value); }
        } 

        [DataMember(Name = "color3")]
        public Color Color3
        {
            get { return _color3; }
            set { SetProperty(ref _color3, value); }
        } 

        [DataMember(Name = "leadingText")]
        public string LeadingText
        {
            get { return _leadingText; }
            set { SetProperty(ref _leadingText, value); }
        } 

        [DataMember(Name = "trailingText")]
        public string TrailingText
        {
            get { return _trailingText; }
            set { SetProperty(ref _trailingText, value); }
        }
    }
}
