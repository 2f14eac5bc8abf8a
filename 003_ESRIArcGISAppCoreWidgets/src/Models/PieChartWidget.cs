/*
 * Model for a pie chart widget bound to one data source. It holds the display type, the fields,
 * the statistic, the sort, the label and display fields, the slice colours as WPF Color values,
 * and the cutoff, plus the feature actions and the action used on click. Every value changes
 * through SetProperty. Clone and CopyTo move the settings between instances, so a copy can be
 * edited in a dialog and then written back onto the widget in use without changing that widget's
 * identity.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    [DataContract(Name = "pieChartWidget")]
    [ExportWidget(DisplayName = "PieChart", Description = "PieChartWidgetDescription", ImagePath = "piechart.png", DataSourceRequired = true)]
    internal class PieChartWidget : Widget
    {
        private string _dataSourceId;
        private string _description;
        private ChartDisplayType _displayType;
        private string[] _fields;
        private int _cutoff;
        private string _sortField;
        private SortOrder _sortOrder;
        private string _labelField;
        private Statistic _statistic;
        private Color[] _colors;
        private string _displayField;
        private List<FeatureAction> _featureActions;
        private FeatureAction _clickFeatureAction;

        public PieChartWidget()
        {
            Type = WidgetType.PieChartWidget;
            // The defaults a new pie chart gets: with no cutoff nothing is drawn.
            Caption = StringResources.NewPieChart;
            Cutoff = 20;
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
            // The array is stored as given, not copied; each entry names a field of the data
            // source.
            set { SetProperty(ref _fields, value, "Fields"); }
        }

        [DataMember(Name = "cutoff")]
        public int Cutoff
        {
            get { return _cutoff; }
            // A value read from saved data replaces the constructor's 20; no range is checked
            // here.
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

        [DataMember(Name = "colors")]
        public Color[] Colors
        {
            get { return _colors; }
            // Stored as given, with no check that the array is non-empty.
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

        internal PieChartWidget Clone()
        {
            // The new widget first gets the constructor defaults, and CopyTo then overwrites every
            // copied value, Caption and Cutoff included; Id stays unset.
            var r = new PieChartWidget();
            CopyTo(r);
            return r;
        }

        internal void CopyTo(PieChartWidget target)
        {
            // Goes through the target's setters, so each change is announced on the target. Type
            // and Id are left as the target had them. Fields, Colors, FeatureActions and
            // ClickFeatureAction are passed by reference, so both widgets then share those arrays
            // and objects.
            target.Caption = Caption;
            target.DataSourceId = DataSourceId;
            target.Description = Description;
            target.DisplayType = DisplayType;
            target.Fields = Fields;
            target.Cutoff = Cutoff;
            target.SortField = SortField;
            target.SortOrder = SortOrder;
            target.LabelField = LabelField;
            target.Statistic = Statistic;
            target.Colors = Colors;
            target.DisplayField = DisplayField;
            target.FeatureActions = FeatureActions;
            target.ClickFeatureAction = ClickFeatureAction;
        }
    }
}
