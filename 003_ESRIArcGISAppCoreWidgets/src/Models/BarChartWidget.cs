/*
 * Defines the stored settings of a bar chart widget and two small types that go with it.
 * BarChartWidget keeps each setting in a private field behind a property whose setter passes the
 * field, the new value and the property's name to the inherited SetProperty. Each property carries
 * a DataMember name that fixes its serialized key. The constructor seeds defaults, and Clone
 * builds a fresh widget that CopyTo then overwrites from the source. ChartDataElement holds one
 * computed bar and has no data-contract attributes, while BarChartAxisValue, an axis bound, is
 * serialized.
 */
using System;
using System.Windows.Media;
using System.Runtime.Serialization;
using System.Collections.Generic;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    /// <summary>
    /// The Name strings here and on each DataMember are the keys in the serialized form, so
    /// changing one changes what is written and read, whatever the C# property is called.
    /// </summary>
    [DataContract(Name = "barChartWidget")]
    [ExportWidget(
        DisplayName = "BarChart",
        Description = "BarChartWidgetDescription",
        ImagePath = "columnchart.png",
        DataSourceRequired = true)]
    internal class BarChartWidget : Widget
    {
        private string _dataSourceId;
        private string _description;
        private ChartDisplayType _displayType;
        private string[] _fields;
        private BarChartLayout _layout;
        private BarChartAxisValue _minValue;
        private BarChartAxisValue _maxValue;
        private bool _showTicks;
        private bool _showLegend;
        private bool _showLabels;
        private int _cutoff;
        private string _sortField;
        private SortOrder _sortOrder;
        private string _labelField;
        private Statistic _statistic;
        private string _normalizeField;
        private Color[] _colors;
        private string _displayField;
        private List<FeatureAction> _featureActions;
        private FeatureAction _clickFeatureAction;
        private BarChartUniqueValuesSortType _uniqueValuesSortType;

        /// <summary>
        /// Starting values for a widget created in code are display by features, a cutoff of 20,
        /// one fully opaque color (alpha 255) and the Sum statistic. Fields, FeatureActions, the
        /// axis bounds and the sort settings stay at their type defaults: null, false or the zero
        /// enum value. A data-contract serializer does not run constructors, so a deserialized
        /// widget has these values only if they were stored.
        /// </summary>
        public BarChartWidget()
        {
            Type = WidgetType.BarChartWidget;
            Caption = StringResources.NewBarChart;
            DisplayType = ChartDisplayType.Features;
            Cutoff = 20;
            Colors = new [] { Color.FromArgb(255, 79, 129, 189) };
            Statistic = Statistic.Sum;
        }

        [DataMember(Name = "dataSourceId")]
        public string DataSourceId
        {
            get { return _dataSourceId; }
            set { SetProperty(ref _dataSourceId, value, "DataSourceId"); }
        }

        [DataMember(Name = "description")]
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value, "Description"); }
        }

        [DataMember(Name = "displayType")]
        public ChartDisplayType DisplayType
        {
            get { return _displayType; }
            set { SetProperty(ref _displayType, value, "DisplayType"); }
        }

        [DataMember(Name = "fields")]
        public string[] Fields
        {
            get { return _fields; }
            set { SetProperty(ref _fields, value, "Fields"); }
        }

        [DataMember(Name = "layout")]
        public BarChartLayout Layout
        {
            get { return _layout; }
            set { SetProperty(ref _layout, value, "Layout"); }
        }

        [DataMember(Name = "minValue")]
        public BarChartAxisValue MinValue
        {
            get { return _minValue; }
            set { SetProperty(ref _minValue, value, "MinValue"); }
        }

        [DataMember(Name = "maxValue")]
        public BarChartAxisValue MaxValue
        {
            get { return _maxValue; }
            set { SetProperty(ref _maxValue, value, "MaxValue"); }
        }


        [DataMember(Name = "showTicks")]
        public bool ShowTicks
        {
            get { return _showTicks; }
            set { SetProperty(ref _showTicks, value, "ShowTicks"); }
        }

        [DataMember(Name = "showLegend")]
        public bool ShowLegend
        {
            get { return _showLegend; }
            set { SetProperty(ref _showLegend, value, "ShowLegend"); }
        }

        [DataMember(Name = "showLabels")]
        public bool ShowLabels
        {
            get { return _showLabels; }
            set { SetProperty(ref _showLabels, value, "ShowLabels"); }
        }

        [DataMember(Name = "cutoff")]
        public int Cutoff
        {
            get { return _cutoff; }
            set { SetProperty(ref _cutoff, value, "Cutoff"); }
        }

        [DataMember(Name = "sortField")]
        public string SortField
        {
            get { return _sortField; }
            set { SetProperty(ref _sortField, value, "SortField"); }
        }
        
        [DataMember(Name = "sortOrder")]
        public SortOrder SortOrder
        {
            get { return _sortOrder; }
            set { SetProperty(ref _sortOrder, value, "SortOrder"); }
        }
        
        [DataMember(Name = "labelField")]
        public string LabelField
        {
            get { return _labelField; }
            set { SetProperty(ref _labelField, value, "LabelField"); }
        }

        [DataMember(Name = "statistic")]
        public Statistic Statistic
        {
            get { return _statistic; }
            set { SetProperty(ref _statistic, value, "Statistic"); }
        }

        [DataMember(Name = "normalizeField")]
        public string NormalizeField
        {
            get { return _normalizeField; }
            set { SetProperty(ref _normalizeField, value, "NormalizeField"); }
        }

        [DataMember(Name = "colors")]
        public Color[] Colors
        {
            get { return _colors; }
            set { SetProperty(ref _colors, value, "Colors"); }
        }

        [DataMember(Name = "displayField")]
        public string DisplayField
        {
            get { return _displayField; }
            set { SetProperty(ref _displayField, value, "DisplayField"); }
        }

        [DataMember(Name = "featureActions")]
        public List<FeatureAction> FeatureActions
        {
            get { return _featureActions; }
            set { SetProperty(ref _featureActions, value, "FeatureActions"); }
        }

        [DataMember(Name = "clickFeatureAction")]
        public FeatureAction ClickFeatureAction
        {
            get { return _clickFeatureAction; }
            set { SetProperty(ref _clickFeatureAction, value, "ClickFeatureAction"); }
        }

        [DataMember(Name = "uniqueValuesSortType")]
        public BarChartUniqueValuesSortType UniqueValuesSortType
        {
            get { return _uniqueValuesSortType; }
            set { SetProperty(ref _uniqueValuesSortType, value, "UniqueValuesSortType"); }
        }

        /// <summary>
        /// The constructor's defaults are applied first and then replaced by CopyTo, so any setting
        /// that CopyTo does not list keeps the constructor's value in the clone.
        /// </summary>
        internal BarChartWidget Clone()
        {
            var r = new BarChartWidget();
            CopyTo(r);
            return r;
        }

        /// <summary>
        /// Copies settings one by one through the target's setters. Colors, Fields, the
        /// FeatureActions list and ClickFeatureAction are assigned by reference, so source and
        /// target share them: adding to FeatureActions on one is seen by the other. A property
        /// added to the class must also be added here, or copies will not carry it.
        /// </summary>
        internal void CopyTo(BarChartWidget target)
        {
            target.Caption = Caption;
            target.Colors = Colors;
            target.Cutoff = Cutoff;
            target.DataSourceId = DataSourceId;
            target.Description = Description;
            target.DisplayType = DisplayType;
            target.Fields = Fields;
            target.LabelField = LabelField;
            target.DisplayField = DisplayField;
            target.Layout = Layout;
            target.NormalizeField = NormalizeField;
            target.ShowLegend = ShowLegend;
            target.ShowTicks = ShowTicks;
            target.SortField = SortField;
            target.SortOrder = SortOrder;
            target.Statistic = Statistic;
            target.ShowLabels = ShowLabels;
            target.UniqueValuesSortType = UniqueValuesSortType;

            // Axis bounds are rebuilt as new objects so that editing the target's bound leaves the
            // source alone. A null bound on the source clears the target's bound instead of
            // keeping its old one.
            if (MaxValue != null)
            {
                target.MaxValue = new BarChartAxisValue()
                {
                    Type = MaxValue.Type, Value = MaxValue.Value
                };
            }
            else
                target.MaxValue = null;

            if (MinValue != null)
            {
                target.MinValue = new BarChartAxisValue()
                {
                    Type = MinValue.Type, Value = MinValue.Value
                };
            }
            else
                target.MinValue = null;

            target.FeatureActions = FeatureActions;
            target.ClickFeatureAction = ClickFeatureAction;
        }
    }

    /// <summary>
    /// Holds one bar of computed chart data, with its label, key, value, graphics and color. It is
    /// built at run time and is not part of the widget's data contract.
    /// </summary>
    internal class ChartDataElement
    {
        public ChartDataElement()
        {
            // HasValue is separate from Value, so a bar whose Value is 0 still reports a value
            // until HasValue is set to false.
            HasValue = true;
        }

        public string Label { get; set; }

        public string Key { get; set; }

        public double Value { get; set; }

        public string ValueLabel { get; set; }
        
        public bool HasValue { get; set; }

        public IList<ESRI.ArcGIS.Client.Graphic> Graphics { get; set; }

        public Color Color { get; set; }
    }

    /// <summary>
    /// Pairs a bound type with a number. The widget's MinValue and MaxValue hold these objects and
    /// may be null.
    /// </summary>
    [DataContract]
    internal class BarChartAxisValue
    {
        [DataMember(Name = "type")]
        public BarChartAxisValueType Type { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, a Value of 0.0 is left out of the output. On reading, the
        /// absent member leaves Value at 0.0, so a zero bound round-trips unchanged.
        /// </summary>
        [DataMember(Name = "value", EmitDefaultValue = false)]
        public double Value { get; set; }
    }
}
