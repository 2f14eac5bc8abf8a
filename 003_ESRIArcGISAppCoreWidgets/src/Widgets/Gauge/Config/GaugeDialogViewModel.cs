/*
 * Backs the configuration dialog of a gauge widget: it loads the settings of the widget it is
 * given, lets the user edit them, and writes them back when the dialog is confirmed.
 * OnInitializing copies the widget's values into the dialog properties, and OnDataSourceUpdated
 * rebuilds the field lists whenever the data source changes. Numeric validators check min, max and
 * threshold against each other, and CanOk gates confirmation. After initialization, every property
 * change redraws two preview gauges with fixed sample values. Ok then copies every setting back
 * onto the same widget instance that was passed in.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media;
using System.Linq.Expressions;
using LocalStrings = ESRI.ArcGIS.AppCore.Widgets.Resources.Localization.StringResources;
using System.ComponentModel;
using System.Configuration;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Gauge.Config
{
    /// <summary>
    /// Builds on the single data source dialog base, which supplies DataSource, IsDataSourceValid
    /// and IsInitialized and calls the OnInitializing and OnDataSourceUpdated hooks.
    /// </summary>
    internal class GaugeDialogViewModel : SingleDataSourceDialogViewModel
    {
        /// <summary>
        /// The widget being edited; ApplyConfigToWidget changes this object in place rather than
        /// creating a new one.
        /// </summary>
        private readonly GaugeWidget _initialValue;

        /// <summary>
        /// Creates a new instance of the <see cref="GaugeDialogViewModel"/> class.
        /// </summary>
        public GaugeDialogViewModel(IList<DataSource> dataSources, GaugeWidget initialValue)
        {
            // The widget has to be stored before Initialize runs, because the base calls back into
            // OnInitializing, which reads it.
            _initialValue = initialValue;
            //Initialize the NumericPropertyControl
            MinValue = new DoubleValidation(0d, this, ValidateProperties);
            // Max starts at 1 and min at 0, so the fixed range is valid (0 < 1) before any widget
            // values are loaded.
            MaxValue = new DoubleValidation(1d, this, ValidateProperties);
            // The validators are created here, before Initialize, because setters such as
            // HasThreshold and IsThresholdInPercent use ThresholdValue during OnInitializing.
            ThresholdValue = new DoubleValidation(0d, this, ValidateProperties);
            ValueLabelStyles = new GaugeValueLabelStyle[] { GaugeValueLabelStyle.None, GaugeValueLabelStyle.Percentage, GaugeValueLabelStyle.Value };
            Styles = new GaugeStyle[] { GaugeStyle.HalfDonut, default(GaugeStyle), GaugeStyle.Vertical };
            Statistics = new Statistic[] { Statistic.Average, Statistic.Max, Statistic.Min, default(Statistic) };
            DisplayTypes = new StatisticDisplayType[] { StatisticDisplayType.Statistic, StatisticDisplayType.Count };
            DataSourceSelectorViewModel dataSourcesSelectorViewModel = new DataSourceSelectorViewModel(dataSources);
            // Starts the base initialization with the widget's data source id, which leads to the
            // OnDataSourceUpdated and OnInitializing callbacks.
            Initialize(dataSourcesSelectorViewModel, _initialValue.DataSourceId);

            // Each preview wraps a fresh widget, so changes made in the dialog never reach the
            // widget being edited.
            Preview1 = new GaugeWidgetViewModel(new GaugeWidget()) { ShowTooltip = false };
            Preview2 = new GaugeWidgetViewModel(new GaugeWidget()) { ShowTooltip = false };
            // The handler is attached last, so property changes made during Initialize do not try
            // to redraw the previews before they exist.
            PropertyChanged += GaugeDialogViewModel_PropertyChanged;
        }

        /// <summary>
        /// This ViewModel for NumericPropertyControl is used to get value and error message associated with Min value
        /// </summary>
        public DoubleValidation MinValue { get; private set; }

        /// <summary>
        /// This ViewModel for NumericPropertyControl is used to get value and error message associated with Max value
        /// </summary>
        public DoubleValidation MaxValue { get; private set; }

        /// <summary>
        /// This ViewModel for NumericPropertyControl is used to get value and error message associated with Threshold value
        /// </summary>
        public DoubleValidation ThresholdValue { get; private set; }

        /// <summary>
        /// Validates all the properties that needs validation
        /// </summary>
        private void ValidateProperties()
        {
            // A limit is checked only while its target type is Fixed; with min 10 and max 10, both
            // get an error, because min must be strictly smaller than max.
            MinValue.SetError((MinTargetType == TargetValueType.Fixed
                && MinValue.Value >= MaxValue.Value) ? LocalStrings.MinSmallerThanMax : null);
            MaxValue.SetError((MaxTargetType == TargetValueType.Fixed
                && MaxValue.Value <= MinValue.Value) ? LocalStrings.MaxGreaterThanMin : null);
            // When the threshold is off, its old error is left as it is; CanOk ignores the
            // threshold in that case.
            if (!HasThreshold)
                return;

            // A percentage threshold must be within 0..100. Otherwise it must be within the fixed
            // min and max, so with min 0, max 50 and threshold 60, the threshold gets an error.
            if (IsThresholdInPercent)
                ThresholdValue.SetError((ThresholdValue.Value < 0 || ThresholdValue.Value > 100) ? LocalStrings.ThresholdBetweenZeroAndHundred : null);
            else
                ThresholdValue.SetError((ThresholdValue.Value < MinValue.Value || ThresholdValue.Value > MaxValue.Value) ? LocalStrings.ThresholdBetweenMinAndMax : null);
        }

        private void GaugeDialogViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Skipped until initialization ends, because the previews read DataSource and the
            // field selections.
            if (!(IsInitialized))
                return;
            // The sample label is the localized preview text, with a percent sign added in
            // Percentage mode, or empty in None mode.
            string label = LocalStrings.PreviewValue;
            if (ValueLabelStyle == GaugeValueLabelStyle.Percentage)
                label += LocalStrings.PercentSymbol;
            else if (ValueLabelStyle == GaugeValueLabelStyle.None)
                label = "";

            #region Gauge 1
            // Both previews use the sample value 35 or 15 on a fixed 0..100 scale with a 20
            // percent threshold, so they show values on either side of the threshold. Only the
            // caption, fields, style, labels and colors come from the dialog.
            GaugeWidget preview1widget = Preview1.Widget as GaugeWidget;
            preview1widget.DataSourceId = DataSource.Id;
            preview1widget.Caption = Caption;
            preview1widget.Description = Description;
            preview1widget.Field = Field == null ? null : Field.Name;
            preview1widget.MinTargetType = TargetValueType.Fixed;
            preview1widget.MaxTargetType = TargetValueType.Fixed;
            Preview1.Value = 35;
            Preview1.MinTarget = 0;
            Preview1.MaxTarget = 100;
            Preview1.ValueLabel = label;
            preview1widget.DisplayField = NameField == null ? null : NameField.Name;
            preview1widget.Style = Style;
            preview1widget.HasThreshold = HasThreshold;
            //As threshold value is always in percentage
            preview1widget.IsThresholdInPercent = true;
            Preview1.Threshold = 20;

            // This preview uses Color2 only when the user turned the threshold on, and Color1
            // otherwise.
            Preview1.Color = HasThreshold ? Color2 : Color1;
            // The sample display name is shown only when a name field with a real underlying field
            // is selected; the blank entry has none.
            Preview1.DisplayName = NameField == null ? null : (NameField.Field == null ? null : LocalStrings.PreviewDisplayName);
            Preview1.ShowLabels = ShowLabels;
            #endregion

            #region Gauge 2
            GaugeWidget preview2widget = Preview2.Widget as GaugeWidget;
            preview2widget.DataSourceId = DataSource.Id;
            preview2widget.Caption = Caption;
            preview2widget.Description = Description;
            preview2widget.Field = Field == null ? null : Field.Name;
            preview2widget.MinTargetType = TargetValueType.Fixed;
            preview2widget.MaxTargetType = TargetValueType.Fixed;
            Preview2.Value = 15;
            Preview2.MinTarget = 0;
            Preview2.MaxTarget = 100;
            Preview2.ValueLabel = label;
            preview2widget.DisplayField = NameField == null ? null : NameField.Name;
            preview2widget.Style = Style;
            // The second preview always has a threshold, whatever the dialog setting, and always
            // uses Color1.
            preview2widget.HasThreshold = true;
            //As threshold value is always in percentage
            preview2widget.IsThresholdInPercent = true;
            Preview2.Threshold = 20;
            Preview2.Color = Color1;
            Preview2.DisplayName = NameField == null ? null : (NameField.Field == null ? null : LocalStrings.PreviewDisplayName);
            Preview2.ShowLabels = ShowLabels;
            #endregion
        }

        public GaugeWidgetViewModel Preview1 { get; private set; }

        public GaugeWidgetViewModel Preview2 { get; private set; }

        public string Caption
        {
            get { return _caption; }
            set { SetProperty(ref _caption, value, () => Caption); }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                SetProperty(ref _description, value, () => Description);
            }
        }

        public TargetValueType MinTargetType
        {
            get
            {
                return _minTargetType;
            }
            set
            {
                SetProperty(ref _minTargetType, value, () => MinTargetType);
                // Raised again so that bindings on MinValue re-read its state after the target
                // type changes between Fixed and Variable.
                NotifyPropertyChanged(() => MinValue);
            }
        }

        private string _caption;
        private string _description;

        /// <summary>
        /// The list of all fields, starting with a blank entry that OnDataSourceUpdated inserts; it
        /// is used for choosing the name field.
        /// </summary>
        public FieldViewModel[] Fields
        {
            get { return _fields; }
            private set { SetProperty(ref _fields, value, () => Fields); }
        }
        private FieldViewModel[] _fields;

        /// <summary>
        /// Only numeric fields without a coded value domain that are not subtype fields; this list
        /// feeds the value, min, max and threshold field choices.
        /// </summary>
        public FieldViewModel[] NumericFields
        {
            get
            {
                return _numericFields;
            }
            private set
            {
                SetProperty(ref _numericFields, value, () => NumericFields);
            }
        }
        private FieldViewModel[] _numericFields;

        public FieldViewModel MinValueField
        {
            get { return _minValueField; }
            set
            {
                SetProperty(ref _minValueField, value, () => MinValueField);
            }
        }

        public TargetValueType MaxTargetType
        {
            get
            {
                return _maxTargetType;
            }
            set
            {
                SetProperty(ref _maxTargetType, value, () => MaxTargetType);
                // Raised again so that bindings on MaxValue re-read its state after the max target
                // type changes.
                NotifyPropertyChanged(() => MaxValue);
            }
        }

        public FieldViewModel MaxValueField
        {
            get { return _maxValueField; }
            set
            {
                SetProperty(ref _maxValueField, value, () => MaxValueField);
            }
        }

        public FieldViewModel NameField
        {
            get { return _nameField; }
            set
            {
                SetProperty(ref _nameField, value, () => NameField);
            }
        }

        public bool ShowLabels
        {
            get { return _showLabels; }
            internal set
            {
                SetProperty(ref _showLabels, value, () => ShowLabels);
            }
        }
        //Field for Gauge-Widgets
        public FieldViewModel Field
        {
            get { return _field; }
            set
            {
                // CanOk is re-evaluated only when the field actually changes, because a Statistic
                // display needs a field before OK is allowed.
                if (!SetProperty(ref _field, value, () => Field))
                    return;
                NotifyPropertyChanged(() => CanOk);
            }
        }

        public GaugeStyle[] Styles { get; private set; }

        public GaugeStyle Style
        {
            get { return _style; }
            set { SetProperty(ref _style, value, () => Style); }
        }

        public Statistic[] Statistics { get; private set; }

        public Statistic Statistic
        {
            get { return _statistic; }
            set
            {
                if (!SetProperty(ref _statistic, value, () => Statistic))
                    return;

                // DisplayType is derived from Statistic, so it and EnableDataTab are raised again
                // each time the statistic changes.
                NotifyPropertyChanged(() => DisplayType);
                NotifyPropertyChanged(() => EnableDataTab);
            }
        }

        public bool RaiseAlerts
        {
            get
            {
                return _raiseAlerts;
            }
            set
            {
                SetProperty(ref _raiseAlerts, value, () => RaiseAlerts);
            }
        }

        public GaugeValueLabelStyle[] ValueLabelStyles { get; private set; }

        public GaugeValueLabelStyle ValueLabelStyle
        {
            get { return _valueLabelStyle; }
            set { SetProperty(ref _valueLabelStyle, value, () => ValueLabelStyle); }
        }
        private GaugeStyle _style;
        private TargetValueType _minTargetType;
        private TargetValueType _maxTargetType;
        private FieldViewModel _minValueField;
        private FieldViewModel _maxValueField;
        private Statistic _statistic;
        private GaugeValueLabelStyle _valueLabelStyle;
        private bool _raiseAlerts;
        private bool _showLabels;
        private FieldViewModel _nameField;
        private FieldViewModel _field;

        public Color Color1
        {
            get { return _color1; }
            set
            {
                SetProperty(ref _color1, value, () => Color1);
            }
        }

        /// <summary>
        /// Returns a new gallery on each read. Its delegates read and write Color1, so picking a
        /// color goes through the Color1 setter and its change notification.
        /// </summary>
        public ColorGalleryViewModel ColorGallery1
        {
            get
            {
                return new ColorGalleryViewModel(LocalStrings.Color,
                    new ColorGalleryViewModel.GetColor(() => { return Color1; }),
                    new ColorGalleryViewModel.SetColor(color => { Color1 = color; }),
                    true);
            }
        }

        public Color Color2
        {
            get { return _color2; }
            set
            {
                SetProperty(ref _color2, value, () => Color2);
            }
        }

        public ColorGalleryViewModel ColorGallery2
        {
            get
            {
                return new ColorGalleryViewModel(LocalStrings.Color,
                    new ColorGalleryViewModel.GetColor(() => { return Color2; }),
                    new ColorGalleryViewModel.SetColor(color => { Color2 = color; }),
                    true);
            }
        }

        public bool HasThreshold
        {
            get
            {
                return _hasThreshold;
            }
            set
            {
                SetProperty(ref _hasThreshold, value, () => HasThreshold);
                // Turning the threshold off while the entered value is invalid replaces the
                // validator with a new one holding 0, which discards the bad entry.
                if (!_hasThreshold && !ThresholdValue.IsValid)
                    ThresholdValue = new DoubleValidation(0.0d, this, ValidateProperties);
                // Makes the threshold's text re-render after the on/off switch.
                ThresholdValue.NotifyPropertyChanged(() => ThresholdValue.ValueString);
            }
        }

        public TargetValueType ThresholdTargetType
        {
            get { return _thresholdTargetType; }
            set { SetProperty(ref _thresholdTargetType, value, () => ThresholdTargetType); }
        }

        public bool IsThresholdInPercent
        {
            get
            {
                return _isThresholdInPercent;
            }
            set
            {
                SetProperty(ref _isThresholdInPercent, value, () => IsThresholdInPercent);
                //Notify UI to re-render
                ThresholdValue.NotifyPropertyChanged(() => ThresholdValue.ValueString);
            }
        }

        public FieldViewModel ThresholdField
        {
            get { return _thresholdField; }
            set { SetProperty(ref _thresholdField, value, () => ThresholdField); }
        }

        private Color _color1;
        private Color _color2;
        private bool _hasThreshold;
        private TargetValueType _thresholdTargetType;
        private bool _isThresholdInPercent;
        private FieldViewModel _thresholdField;

        public StatisticDisplayType[] DisplayTypes { get; private set; }

        public StatisticDisplayType DisplayType
        {
            // Count is reported when the statistic is Count; every other statistic is reported as
            // Statistic.
            get { return Statistic == ESRI.ArcGIS.AppCore.Widgets.Statistic.Count ? StatisticDisplayType.Count : StatisticDisplayType.Statistic; }
            set
            {
                // Choosing Count sets the statistic to Count and forces min, max and threshold to
                // Fixed. Choosing Statistic resets it to Average.
                if (value == StatisticDisplayType.Count)
                {
                    Statistic = ESRI.ArcGIS.AppCore.Widgets.Statistic.Count;
                    MinTargetType = ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.TargetValueType.Fixed;
                    MaxTargetType = ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.TargetValueType.Fixed;
                    this.ThresholdTargetType = ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.TargetValueType.Fixed;
                }
                else
                {
                    Statistic = ESRI.ArcGIS.AppCore.Widgets.Statistic.Average;
                    NotifyPropertyChanged(() => CanOk);
                }
            }
        }

        public bool EnableDataTab
        {
            // The data tab is enabled only when the data source is valid and the statistic is not
            // Count.
            get { return IsDataSourceValid && DisplayType == StatisticDisplayType.Statistic; }
        }

        public override bool CanOk
        {
            get
            {
                // A Statistic display needs a selected field. Count does not, because it counts
                // features instead of reading a field.
                if (!IsDataSourceValid || (DisplayType == StatisticDisplayType.Statistic && Field == null))
                    return false;
                // Each Variable limit needs a chosen field, and each Fixed limit needs a valid
                // number. The threshold validator is checked only when both limits are Fixed.
                if (MaxTargetType == TargetValueType.Variable && MinTargetType == TargetValueType.Variable)
                    return MaxValueField != null && MinValueField != null;
                if (MaxTargetType == TargetValueType.Variable && MinTargetType == TargetValueType.Fixed)
                    return MaxValueField != null && MinValue.IsValid;
                if (MinTargetType == TargetValueType.Variable && MaxTargetType == TargetValueType.Fixed)
                    return MinValueField != null && MaxValue.IsValid;
                // Example: Fixed min 0, Fixed max 100, threshold on with 120 in absolute mode, so
                // the threshold is invalid and OK stays disabled.
                return MinValue.IsValid && MaxValue.IsValid && (!HasThreshold || ThresholdValue.IsValid);
            }
        }

        /// <summary>
        /// Applies the configuration to the widget and closes the dialog.
        /// </summary>
        public override void Ok()
        {
            // The settings are copied onto the widget before the base Ok closes the dialog.
            ApplyConfigToWidget();
            base.Ok();
        }

        /// <summary>
        /// Applies the configuration to the widget.
        /// </summary>
        private void ApplyConfigToWidget()
        {
            _initialValue.DataSourceId = DataSource.Id;
            _initialValue.Caption = Caption;
            _initialValue.Description = Description;
            // Every selected field is stored by name, and a missing selection is stored as null.
            _initialValue.Field = Field == null ? null : Field.Name;
            _initialValue.MinTargetType = MinTargetType;
            // The fixed numbers are stored even when the matching target type is Variable.
            _initialValue.MinValue = MinValue.Value;
            _initialValue.MinValueField = MinValueField != null ? MinValueField.Name : null;
            _initialValue.MaxTargetType = MaxTargetType;
            _initialValue.MaxValue = MaxValue.Value;
            _initialValue.MaxValueField = MaxValueField != null ? MaxValueField.Name : null;
            _initialValue.DisplayField = NameField != null ? NameField.Name : null;
            _initialValue.HasThreshold = HasThreshold;
            _initialValue.ThresholdTargetType = ThresholdTargetType;
            _initialValue.ThresholdValue = ThresholdValue.Value;
            _initialValue.IsThresholdInPercent = IsThresholdInPercent;
            _initialValue.ThresholdField = ThresholdField != null ? ThresholdField.Name : null;
            _initialValue.Statistic = Statistic;
            _initialValue.RaiseAlerts = RaiseAlerts;
            _initialValue.Style = Style;
            _initialValue.ValueLabelStyle = ValueLabelStyle;
            _initialValue.Color1 = Color1;
            _initialValue.Color2 = Color2;
            _initialValue.ShowLabels = ShowLabels;
        }

        /// <summary>
        /// Called from the 'Observable' class as part of change tracking when properties are being initialized/updated
        /// </summary>
        protected override void OnInitializing()
        {
            // Copies the widget's scalar settings first; field selections follow only when the
            // data source is valid.
            Caption = _initialValue.Caption;
            Description = _initialValue.Description;
            // Each target type is set before its validator is rebuilt, so the validator that holds
            // the loaded value is the one that stays in place.
            MinTargetType = _initialValue.MinTargetType;
            MinValue = new DoubleValidation(_initialValue.MinValue, this, ValidateProperties);
            MaxTargetType = _initialValue.MaxTargetType;
            MaxValue = new DoubleValidation(_initialValue.MaxValue, this, ValidateProperties);
            Style = _initialValue.Style;
            Statistic = _initialValue.Statistic;
            ValueLabelStyle = _initialValue.ValueLabelStyle;

            Color1 = _initialValue.Color1;
            Color2 = _initialValue.Color2;
            // HasThreshold is set while ThresholdValue still holds the constructor's validator;
            // the loaded threshold replaces it on the next lines.
            HasThreshold = _initialValue.HasThreshold;
            ThresholdTargetType = _initialValue.ThresholdTargetType;
            ThresholdValue = new DoubleValidation(_initialValue.ThresholdValue, this, ValidateProperties);
            IsThresholdInPercent = _initialValue.IsThresholdInPercent;
            RaiseAlerts = _initialValue.RaiseAlerts;
            ShowLabels = _initialValue.ShowLabels;
            if (!IsDataSourceValid)
                return;
            //Set the min, max and threshold field
            if (NumericFields != null)
            {
                // Min, max and threshold fields all default to the first numeric field; names
                // saved on the widget override this below.
                if (NumericFields.Length > 0)
                    MinValueField = MaxValueField = ThresholdField = NumericFields[0];

                foreach (FieldViewModel field in NumericFields)
                {
                    // The value field is only looked up among numeric fields, so a saved field
                    // that is no longer numeric stays as OnDataSourceUpdated left it.
                    if (_initialValue.Field == field.Name)
                        Field = field;
                    // A saved min or max field is restored only when its target type is Variable.
                    // Otherwise the first numeric field stays selected.
                    if (_initialValue.MinTargetType == TargetValueType.Variable && _initialValue.MinValueField == field.Name)
                        MinValueField = field;
                    if (_initialValue.MaxTargetType == TargetValueType.Variable && _initialValue.MaxValueField == field.Name)
                        MaxValueField = field;
                    if (_initialValue.ThresholdField == field.Name)
                        ThresholdField = field;
                }
            }

            //Set the nameField
            if (DataSource.SupportsDisplayName && Fields != null && Fields.Length > 0 && !string.IsNullOrEmpty(_initialValue.DisplayField))
            {
                // The name field is matched by name against all fields, and only when the data
                // source supports display names.
                FieldViewModel nameField = Fields.FirstOrDefault(f => f.Name == _initialValue.DisplayField);
                if (nameField != null)
                    NameField = nameField;
            }
        }

        /// <summary>
        /// Called when the data source is updated. 
        /// Subclasses should consider date source properties when this occurs.
        /// </summary>
        protected override void OnDataSourceUpdated(DataSource previousDataSource)
        {
            // Checked before the field lists are replaced, because it decides whether the current
            // selections and numbers carry over to the new source.
            bool sameParent = DataSource.IsFromSameParent(previousDataSource);
            if (!IsDataSourceValid)
            {
                // An invalid source leaves empty lists and no value or name field selected.
                Fields = new FieldViewModel[0];
                NumericFields = new FieldViewModel[0];
                Field = null;
                NameField = null;
                if (!IsInitialized)
                    return;
                NotifyPropertyChanged(() => DisplayType);
                NotifyPropertyChanged(() => EnableDataTab);
                return;
            }

            // A FieldViewModel built with no field is placed first, so Fields[0] is that entry,
            // and it is what NameField falls back to.
            List<FieldViewModel> fields = new List<FieldViewModel>() { new FieldViewModel() };
            List<FieldViewModel> numericFields = new List<FieldViewModel>();
            foreach (ESRI.ArcGIS.Client.Field field in DataSource.Fields)
            {
                FieldViewModel model = new FieldViewModel(field, DataSource);
                fields.Add(model);
                // Example: a numeric field with a coded value domain appears in Fields but not in
                // NumericFields, so it cannot be picked as the gauge value.
                if (field.IsNumeric() && !model.HasCodedValueDomain && !model.IsSubtypeField)
                    numericFields.Add(model);
            }

            //these hold the selected items, before the fields are replaced
            FieldViewModel matchingField = null;
            // Selections are matched by name before the lists are swapped, because the new
            // FieldViewModel objects are different instances from the old ones.
            FieldViewModel matchingMinValueField = null;
            FieldViewModel matchingMaxValueField = null;
            FieldViewModel matchingNameField = null;
            FieldViewModel matchingThresholdField = null;
            // The current validators are kept so they can be reassigned after the swap when the
            // new source shares the same parent.
            DoubleValidation minValue = MinValue;
            DoubleValidation maxValue = MaxValue;
            DoubleValidation thresholdValue = ThresholdValue;
            // Example: switching to a source from the same parent that also has a field with the
            // same numeric name keeps that field selected; with any other source, the first
            // numeric field is chosen instead.
            if (sameParent)
            {
                if (numericFields.Count > 0)
                {
                    if (Field != null)
                        matchingField = numericFields.FirstOrDefault(f => f.Name == Field.Name);
                    if (MinValueField != null)
                        matchingMinValueField = numericFields.FirstOrDefault(f => f.Name == MinValueField.Name);
                    if (MaxValueField != null)
                        matchingMaxValueField = numericFields.FirstOrDefault(f => f.Name == MaxValueField.Name);
                    if (ThresholdField != null)
                        matchingThresholdField = numericFields.FirstOrDefault(f => f.Name == ThresholdField.Name);
                }

                // A name field that is not matched falls back to Fields[0] below, when display
                // names are supported.
                if (NameField != null && fields.Count > 0)
                    matchingNameField = fields.FirstOrDefault(f => f.Name == NameField.Name);
            }

            Fields = fields.ToArray();
            NumericFields = numericFields.ToArray();
            // When there are no numeric fields, Field is cleared.
            if (NumericFields != null && NumericFields.Length > 0)
                Field = matchingField == null ? NumericFields[0] : matchingField;
            else
                Field = null;
            if (DataSource.SupportsDisplayName && Fields.Length > 0)
                NameField = matchingNameField == null ? Fields[0] : matchingNameField;
            else
                NameField = null;

            // When no match is found, the first numeric field is chosen, as in OnInitializing.
            var firstNumericField = NumericFields.Length > 0 ? NumericFields[0] : null;
            // With no numeric fields, these become null, which leaves a Variable limit without a
            // field, and CanOk then returns false.
            MinValueField = matchingMinValueField ?? firstNumericField;
            MaxValueField = matchingMaxValueField ?? firstNumericField;
            ThresholdField = matchingThresholdField ?? firstNumericField;

            // For a source from another parent, the validators are left as they are rather than
            // restored from the saved copies.
            if (sameParent)
            {
                MaxValue = maxValue;
                MinValue = minValue;
                ThresholdValue = thresholdValue; 
            }
            // Before initialization ends, the dependent properties are not raised; afterwards,
            // DisplayType and EnableDataTab are refreshed for the new source.
            if (!IsInitialized)
                return;
            NotifyPropertyChanged(() => DisplayType);
            NotifyPropertyChanged(() => EnableDataTab);
        }

        //open help topic
        public void ShowHelp()
        {
            // Opens the gauge help page by appending its relative path to the helpUrl application
            // setting and starting the default handler for it.
            Process.Start(new ProcessStartInfo(ConfigurationManager.AppSettings["helpUrl"] + "windows-desktop/author/gauge-widget.htm"));
        }
    }
}
