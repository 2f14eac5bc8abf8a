/*
 * Holds the editable state of the configuration dialog for an indicator widget, which compares a
 * numeric value from a data source against one or two targets. The constructor builds the option
 * lists and hands a data source selector to the base class, and OnInitializing then copies the
 * widget's saved settings into the dialog. OnDataSourceUpdated rebuilds the field lists and keeps
 * earlier choices where it can. The IDataErrorInfo indexer parses the typed target values and
 * records whether they are valid, and CanOk combines these flags with the chosen fields. On Ok,
 * ApplyConfigToWidget writes every setting back into the widget object that was passed in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using Color = System.Windows.Media.Color;
using Res = ESRI.ArcGIS.AppCore.Widgets.Resources.Localization.StringResources;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Indicator.Config
{
  /// <summary>
  /// Derives from SingleDataSourceDialogViewModel, which supplies DataSource, IsDataSourceValid and
  /// the Initialize and OnDataSourceUpdated hooks. Also implements IDataErrorInfo, so bindings can
  /// validate the typed target values.
  /// </summary>
  internal class IndicatorDialogViewModel : SingleDataSourceDialogViewModel, IDataErrorInfo
  {
    /// <summary>
    /// The widget being edited. It is read when the dialog opens and overwritten in place by
    /// ApplyConfigToWidget, so the caller's object holds the result.
    /// </summary>
    private readonly ESRI.ArcGIS.AppCore.Widgets.Models.IndicatorWidget _initialValue;
    private string _description;
    private string _caption;
    private FieldViewModel[] _fields;
    private FieldViewModel _nameField;
    private FieldViewModel[] _numericFields;
    private FieldViewModel _field;
    private string _leadingText;
    private string _trailingText;
    private IndicatorType _indicatorType;
    private TargetValueType _targetType1;
    private double _targetValue1;
    private FieldViewModel _targetField1;
    private TargetValueType _targetType2;
    private double _targetValue2;
    private FieldViewModel _targetField2;
    private ComparisonOperator _comparison;
    private Color _color1;
    private bool _isAcceptableColorsOpen;
    private bool _isAcceptableIconsOpen;
    private IndicatorIcon _icon1;
    private bool _isUnacceptableColorsOpen;
    private Color _color2;
    private Color _color3;
    private bool _isUnacceptableIconsOpen;
    private IndicatorIcon _icon2;
    private IndicatorIcon _icon3;
    private Statistic _statistic;
    private bool _isBelowColorsOpen;
    private bool _isBelowIconsOpen;
    private bool _isBetweenColorsOpen;
    private bool _isBetweenIconsOpen;
    private bool _isAboveColorsOpen;
    private bool _isAboveIconsOpen;
    /// <summary>
    /// The bound text forms of the two targets. The error indexer parses them into _targetValue1
    /// and _targetValue2.
    /// </summary>
    private string _targetValue1String;
    private string _targetValue2String;
    private bool _raiseAlerts;

    /// <summary>
    /// Set by the error indexer each time it parses a target string and read by CanOk. They start
    /// true because the strings are initialised to "0", which parses.
    /// </summary>
    private bool _isTargetValue1Valid = true;
    private bool _isTargetValue2Valid = true;

    /// <summary>
    /// The option arrays are filled before Initialize is called, so they are already in place when
    /// the base class runs its hooks.
    /// </summary>
    public IndicatorDialogViewModel(IList<DataSource> dataSources, ESRI.ArcGIS.AppCore.Widgets.Models.IndicatorWidget initialValue)
    {
      _initialValue = initialValue;
      // Goes through the property setters, so change notification fires and the text boxes start
      // with a number that parses.
      TargetValue1String = "0";
      TargetValue2String = "0";
      IndicatorTypes = new[] { IndicatorType.TwoState, IndicatorType.ThreeState };
      Icons = new[]
                {
                    new Models.IndicatorIcon {Icon = IndicatorIconType.Check},
                    new Models.IndicatorIcon {Icon = IndicatorIconType.Circle},
                    new Models.IndicatorIcon {Icon = IndicatorIconType.DownArrow},
                    new Models.IndicatorIcon {Icon = IndicatorIconType.UpArrow},
                    new Models.IndicatorIcon {Icon = IndicatorIconType.DownTriangle},
                    new Models.IndicatorIcon {Icon = IndicatorIconType.UpTriangle},
                    new Models.IndicatorIcon {Icon = IndicatorIconType.Exclamation},
                    new Models.IndicatorIcon {Icon = IndicatorIconType.LeftRightArrows},
                    new Models.IndicatorIcon {Icon = IndicatorIconType.LeftTriangle},
                    new Models.IndicatorIcon {Icon = IndicatorIconType.RightTriangle},
                    new Models.IndicatorIcon {Icon = IndicatorIconType.Square},
                    new Models.IndicatorIcon {Icon = IndicatorIconType.Star},
                    new Models.IndicatorIcon {Icon = IndicatorIconType.ThumbsDown},
                    new Models.IndicatorIcon {Icon = IndicatorIconType.ThumbsUp},
                    new Models.IndicatorIcon {Icon = IndicatorIconType.X}
                };
      ComparisonOperators = new[]
                       {
                           ComparisonOperator.Equal,
                           ComparisonOperator.NotEqual,
                           ComparisonOperator.GreaterThan,
                           ComparisonOperator.GreaterThanEqual,
                           ComparisonOperator.LessThan,
                           ComparisonOperator.LessThanEqual
                       };

      Statistics = new[] { Statistic.Average, Statistic.Max, Statistic.Min, default(Statistic) };
      DisplayTypes = new[]
                       {
                           Widgets.Common.StatisticDisplayType.Statistic,
                           Widgets.Common.StatisticDisplayType.Count
                       };

      var dataSourceViewModel = new Common.DataSourceSelector.DataSourceSelectorViewModel(dataSources);
      // Initialize comes from the base class and receives the saved data source id, so the
      // selector can start on the widget's current source.
      Initialize(dataSourceViewModel, _initialValue.DataSourceId);

      // Created last, after Initialize, and handed this instance, so the preview sees the dialog's
      // current settings.
      PreviewIndicatorPreviewViewModel = new IndicatorPreviewViewModel(this);
    }

    /// <summary>
    /// Copies the saved widget settings into the dialog properties and picks the matching field
    /// objects by name.
    /// </summary>
    protected override void OnInitializing()
    {
      // With no valid data source the field lists are empty, so the saved settings are not copied.
      if (!IsDataSourceValid) return;
      // IndicatorType must be set first: its setter, when the value changes, replaces the colours,
      // icons and targets with defaults, and the lines after it put the saved values back.
      IndicatorType = _initialValue.IndicatorType;
      Color1 = _initialValue.Color1;
      Color2 = _initialValue.Color2;
      Color3 = _initialValue.Color3;
      Icon1 = new Models.IndicatorIcon { Icon = _initialValue.Icon1 };
      Icon2 = new Models.IndicatorIcon { Icon = _initialValue.Icon2 };
      Icon3 = new Models.IndicatorIcon { Icon = _initialValue.Icon3 };
      Comparison = _initialValue.Comparison;
      TargetType1 = _initialValue.TargetType1;
      TargetValue1 = _initialValue.TargetValue1;
      TargetType2 = _initialValue.TargetType2;
      TargetValue2 = _initialValue.TargetValue2;
      Description = _initialValue.Description;
      Caption = _initialValue.Caption;
      Statistic = _initialValue.Statistic;
      LeadingText = _initialValue.LeadingText;
      TrailingText = _initialValue.TrailingText;
      RaiseAlerts = _initialValue.RaiseAlerts;

      //set the valid array index/field
      if (NumericFields != null)
      {
        // Field, TargetField1 and TargetField2 are matched by name against NumericFields only. A
        // saved name that is not there leaves the property as OnDataSourceUpdated set it. Target
        // fields are restored only when their type is Variable.
        foreach (var field in NumericFields)
        {
          if (_initialValue.Field == field.Name)
          {
            Field = field;
          }
          if (_initialValue.TargetType1 == TargetValueType.Variable &&
            _initialValue.TargetField1 == field.Name)
          {
            TargetField1 = field;
          }
          if (_initialValue.TargetType2 == TargetValueType.Variable &&
            _initialValue.TargetField2 == field.Name)
          {
            TargetField2 = field;
          }
        }
      }

      // The display field is looked up in the full Fields list. If no entry has the saved name,
      // NameField keeps its current value.
      if (DataSource.SupportsDisplayName && Fields != null && Fields.Length > 0 && !string.IsNullOrEmpty(_initialValue.DisplayField))
      {
        var nameField = Fields.FirstOrDefault(f => f.Name == _initialValue.DisplayField);
        if (nameField != null)
          NameField = nameField;
      }
    }

    public IndicatorPreviewViewModel PreviewIndicatorPreviewViewModel { get; private set; }

    /// <summary>
    /// The data tab is enabled only for a valid source whose Statistic is not Count, because
    /// DisplayType is derived from Statistic.
    /// </summary>
    public bool EnableDataTab
    {
      get
      {
        return IsDataSourceValid && DisplayType == Widgets.Common.StatisticDisplayType.Statistic;
      }
    }

    /// <summary>
    /// The settings are written into the widget before the base class finishes the dialog.
    /// </summary>
    public override void Ok()
    {
      ApplyConfigToWidget();
      base.Ok();
    }

    /// <summary>
    /// Decides whether Ok is allowed. It is false when the source is invalid or when a statistic is
    /// shown with no Field. It then checks the targets needed by the indicator type.
    /// </summary>
    public override bool CanOk
    {
      get
      {
        if (IsDataSourceValid == false || (DisplayType == Widgets.Common.StatisticDisplayType.Statistic && Field == null))
        {
          return false;
        }

        // TwoState uses only target 1, so this branch returns based on target 1 alone and ignores
        // target 2.
        if (IndicatorType == IndicatorType.TwoState)
        {
          if (TargetType1 == TargetValueType.Variable)
          {
            return TargetField1 != null;
          }
          if (TargetType1 == TargetValueType.Fixed)
          {
            return _isTargetValue1Valid;
          }
        }
        else if (IndicatorType == IndicatorType.ThreeState)
        {
          // In ThreeState, each target must have a chosen field if it is Variable, or valid text
          // if it is Fixed.
          if (TargetType1 == TargetValueType.Variable && TargetType2 == TargetValueType.Variable)
          {
            return TargetField1 != null && TargetField2 != null;
          }
          if (TargetType1 == TargetValueType.Fixed && TargetType2 == TargetValueType.Variable)
          {
            return _isTargetValue1Valid && TargetField2 != null;
          }
          if (TargetType1 == TargetValueType.Variable && TargetType2 == TargetValueType.Fixed)
          {
            return TargetField1 != null && _isTargetValue2Valid;
          }
          // Reached for ThreeState when both targets are Fixed. The lower bound must be below the
          // upper bound. For example, 10 and 5 returns false, while 5 and 10 goes on to the
          // validity check.
          if (TargetValue1 >= TargetValue2)
          {
            return false;
          }
        }
        // Returns only whether both target strings parse.
        return _isTargetValue1Valid && _isTargetValue2Valid;
      }
    }

    public string Caption
    {
      get { return _caption; }
      set { SetProperty(ref _caption, value); }
    }

    public string Description
    {
      get { return _description; }
      set { SetProperty(ref _description, value); }
    }

    public FieldViewModel[] Fields
    {
      get { return _fields; }
      private set { SetProperty(ref _fields, value); }
    }

    public FieldViewModel NameField
    {
      get { return _nameField; }
      set { SetProperty(ref _nameField, value); }
    }

    public FieldViewModel[] NumericFields
    {
      get { return _numericFields; }
      private set { SetProperty(ref _numericFields, value); }
    }

    /// <summary>
    /// The setter notifies CanOk only when the value actually changes, because CanOk requires a
    /// Field when a statistic is shown.
    /// </summary>
    public FieldViewModel Field
    {
      get { return _field; }
      set
      {
        if (!SetProperty(ref _field, value))
          return;
        NotifyPropertyChanged(() => CanOk);
      }
    }

    public string LeadingText
    {
      get { return _leadingText; }
      set { SetProperty(ref _leadingText, value); }
    }

    public string TrailingText
    {
      get { return _trailingText; }
      set { SetProperty(ref _trailingText, value); }
    }

    public IndicatorType[] IndicatorTypes { get; private set; }

    /// <summary>
    /// Changing the type resets the colours, icons and targets to defaults for that type, so
    /// settings from one layout do not carry over to the other.
    /// </summary>
    public IndicatorType IndicatorType
    {
      get { return _indicatorType; }
      set
      {
        if (!SetProperty(ref _indicatorType, value))
          return;

        // TwoState sets only slots 1 and 2, so Color3 and Icon3 keep their previous values.
        if (_indicatorType == IndicatorType.TwoState)
        {
          Color1 = System.Windows.Media.Colors.Green;
          Color2 = System.Windows.Media.Colors.Red;
          Icon1 = new Models.IndicatorIcon { Icon = IndicatorIconType.UpArrow };
          Icon2 = new Models.IndicatorIcon { Icon = IndicatorIconType.DownArrow };
        }
        else
        {
          Color1 = System.Windows.Media.Colors.Red;
          Color2 = System.Windows.Media.Colors.Orange;
          Color3 = System.Windows.Media.Colors.Green;
          Icon1 = new Models.IndicatorIcon { Icon = IndicatorIconType.DownArrow };
          Icon2 = new Models.IndicatorIcon { Icon = IndicatorIconType.Circle };
          Icon3 = new Models.IndicatorIcon { Icon = IndicatorIconType.UpArrow };
        }

        //reset the target values and fields
        TargetType1 = TargetValueType.Fixed;
        // Both targets go back to Fixed with value 0. The strings are set as well, so the text
        // boxes show values that parse.
        TargetType2 = TargetValueType.Fixed;
        TargetValue1 = 0;
        TargetValue2 = 0;
        TargetValue1String = "0";
        TargetValue2String = "0";
        // The target fields default to the first numeric field. When there are no numeric fields,
        // they keep their current values.
        if (NumericFields != null && NumericFields.Length > 0)
        {
          TargetField1 = NumericFields[0];
          TargetField2 = NumericFields[0];
        }

        // CanOk depends on the indicator type and on the targets just reset, so the binding is
        // told to re-evaluate it.
        NotifyPropertyChanged(() => CanOk);
      }
    }

    public TargetValueType TargetType1
    {
      get { return _targetType1; }
      set
      {
        if (!SetProperty(ref _targetType1, value))
          return;
        NotifyPropertyChanged(() => CanOk);
      }
    }

    /// <summary>
    /// The setter writes the number back to TargetValue1String. For example, typing "1.50" parses
    /// to 1.5, and the text then becomes "1.5".
    /// </summary>
    public double TargetValue1
    {
      get { return _targetValue1; }
      set
      {
        if (SetProperty(ref _targetValue1, value))
          TargetValue1String = _targetValue1.ToString();
      }
    }

    /// <summary>
    /// Set from the text box. The error indexer parses it, and it is also rewritten by the
    /// TargetValue1 setter.
    /// </summary>
    public string TargetValue1String
    {
      get { return _targetValue1String; }
      set { SetProperty(ref _targetValue1String, value); }
    }

    public FieldViewModel TargetField1
    {
      get { return _targetField1; }
      set
      {
        if (!SetProperty(ref _targetField1, value))
          return;
        NotifyPropertyChanged(() => CanOk);
      }
    }

    public TargetValueType TargetType2
    {
      get { return _targetType2; }
      set
      {
        if (!SetProperty(ref _targetType2, value))
          return;
        NotifyPropertyChanged(() => CanOk);
      }
    }

    public double TargetValue2
    {
      get { return _targetValue2; }
      set
      {
        if (SetProperty(ref _targetValue2, value))
          TargetValue2String = _targetValue2.ToString();
      }
    }

    public string TargetValue2String
    {
      get { return _targetValue2String; }
      set { SetProperty(ref _targetValue2String, value); }
    }

    public FieldViewModel TargetField2
    {
      get { return _targetField2; }
      set
      {
        if (!SetProperty(ref _targetField2, value))
          return;
        NotifyPropertyChanged(() => CanOk);
      }
    }

    public ComparisonOperator[] ComparisonOperators { get; private set; }

    public ComparisonOperator Comparison
    {
      get { return _comparison; }
      set { SetProperty(ref _comparison, value); }
    }

    public Color Color1
    {
      get { return _color1; }
      set { SetProperty(ref _color1, value); }
    }

    /// <summary>
    /// Returns a new gallery on every read. The gallery gets and sets Color1 through the two
    /// delegates, so a pick raises the normal change notification.
    /// </summary>
    public ColorGalleryViewModel Color1Gallery
    {
      get
      {
        return new ColorGalleryViewModel(
          Res.Color,
          () => Color1,
          color => Color1 = color,
          true);
      }
    }

    public bool IsAcceptableColorsOpen
    {
      get { return _isAcceptableColorsOpen; }
      set { SetProperty(ref _isAcceptableColorsOpen, value); }
    }

    public bool IsAcceptableIconsOpen
    {
      get { return _isAcceptableIconsOpen; }
      set { SetProperty(ref _isAcceptableIconsOpen, value); }
    }

    public Models.IndicatorIcon[] Icons { get; private set; }

    public Models.IndicatorIcon Icon1
    {
      get { return _icon1; }
      set
      {
        // Picking an icon closes the drop-down that belongs to this slot. Slot 1 is the acceptable
        // state for TwoState and the below state for ThreeState.
        SetProperty(ref _icon1, value);
        if (IndicatorType == IndicatorType.TwoState)
          IsAcceptableIconsOpen = false;
        else if (IndicatorType == IndicatorType.ThreeState)
          IsBelowIconsOpen = false;
      }
    }

    public bool IsUnacceptableColorsOpen
    {
      get { return _isUnacceptableColorsOpen; }
      set { SetProperty(ref _isUnacceptableColorsOpen, value); }
    }

    public Color Color2
    {
      get { return _color2; }
      set { SetProperty(ref _color2, value); }
    }

    public ColorGalleryViewModel Color2Gallery
    {
      get
      {
        return new ColorGalleryViewModel(
          Res.Color,
          () => Color2,
          color => Color2 = color,
          true);
      }
    }

    public Color Color3
    {
      get { return _color3; }
      set { SetProperty(ref _color3, value); }
    }

    public ColorGalleryViewModel Color3Gallery
    {
      get
      {
        return new ColorGalleryViewModel(
          Res.Color,
          () => Color3,
          color => Color3 = color,
          true);
      }
    }

    public bool IsUnacceptableIconsOpen
    {
      get { return _isUnacceptableIconsOpen; }
      set { SetProperty(ref _isUnacceptableIconsOpen, value); }
    }

    public Models.IndicatorIcon Icon2
    {
      get { return _icon2; }
      set
      {
        // Slot 2 is the unacceptable state for TwoState and the between state for ThreeState.
        SetProperty(ref _icon2, value);
        if (IndicatorType == IndicatorType.TwoState)
          IsUnacceptableIconsOpen = false;
        else if (IndicatorType == IndicatorType.ThreeState)
          IsBetweenIconsOpen = false;
      }
    }

    /// <summary>
    /// Slot 3 is used only in ThreeState, so choosing an icon here always closes the "above"
    /// drop-down.
    /// </summary>
    public Models.IndicatorIcon Icon3
    {
      get { return _icon3; }
      set
      {
        SetProperty(ref _icon3, value);
        IsAboveIconsOpen = false;
      }
    }

    public Statistic[] Statistics { get; private set; }

    /// <summary>
    /// Statistic is what DisplayType is computed from, so a change also notifies DisplayType and
    /// EnableDataTab.
    /// </summary>
    public Statistic Statistic
    {
      get { return _statistic; }
      set
      {
        if (!SetProperty(ref _statistic, value))
          return;
        NotifyPropertyChanged(() => DisplayType);
        NotifyPropertyChanged(() => EnableDataTab);
      }
    }
    
    public Common.StatisticDisplayType[] DisplayTypes { get; private set; }

    /// <summary>
    /// There is no backing field. A read derives the value from Statistic, and a write changes
    /// Statistic.
    /// </summary>
    public Common.StatisticDisplayType DisplayType
    {
      get { return Statistic != Statistic.Count ? Common.StatisticDisplayType.Statistic : Common.StatisticDisplayType.Count; }
      set
      {
        // Choosing Count also forces both targets to Fixed, so no target fields are required.
        // Choosing Statistic always resets Statistic to Average, whatever it was before.
        if (value == Common.StatisticDisplayType.Count)
        {
          Statistic = Statistic.Count;
          TargetType1 = TargetValueType.Fixed;
          TargetType2 = TargetValueType.Fixed;
        }
        else
        {
          Statistic = Statistic.Average;
        }
        // Notifies CanOk unconditionally, because CanOk checks Field only when a statistic is
        // displayed.
        NotifyPropertyChanged(() => CanOk);
      }
    }

    public bool RaiseAlerts
    {
      get { return _raiseAlerts; }
      set { SetProperty(ref _raiseAlerts, value); }
    }

    public bool IsBelowColorsOpen
    {
      get { return _isBelowColorsOpen; }
      set { SetProperty(ref _isBelowColorsOpen, value); }
    }

    public bool IsBelowIconsOpen
    {
      get { return _isBelowIconsOpen; }
      set { SetProperty(ref _isBelowIconsOpen, value); }
    }

    public bool IsBetweenColorsOpen
    {
      get { return _isBetweenColorsOpen; }
      set { SetProperty(ref _isBetweenColorsOpen, value); }
    }

    public bool IsBetweenIconsOpen
    {
      get { return _isBetweenIconsOpen; }
      set { SetProperty(ref _isBetweenIconsOpen, value); }
    }

    public bool IsAboveColorsOpen
    {
      get { return _isAboveColorsOpen; }
      set { SetProperty(ref _isAboveColorsOpen, value); }
    }

    public bool IsAboveIconsOpen
    {
      get { return _isAboveIconsOpen; }
      set { SetProperty(ref _isAboveIconsOpen, value); }
    }

    /// <summary>
    /// Copies every dialog property into _initialValue. Field objects are stored by name, and a
    /// null field becomes a null name.
    /// </summary>
    private void ApplyConfigToWidget()
    {
      _initialValue.DataSourceId = DataSource.Id;
      _initialValue.Description = Description;
      _initialValue.Caption = Caption;
      // NameField can be the blank first entry in Fields, so the name stored here may come from
      // that blank entry and not from a real field.
      _initialValue.DisplayField = NameField != null ? NameField.Name : null;
      _initialValue.Field = Field != null ? Field.Name : null;
      _initialValue.LeadingText = LeadingText;
      _initialValue.TrailingText = TrailingText;
      _initialValue.IndicatorType = IndicatorType;
      _initialValue.TargetType1 = TargetType1;
      _initialValue.TargetValue1 = TargetValue1;
      _initialValue.TargetField1 = TargetField1 != null ? TargetField1.Name : null;
      _initialValue.TargetType2 = TargetType2;
      _initialValue.TargetValue2 = TargetValue2;
      _initialValue.TargetField2 = TargetField2 != null ? TargetField2.Name : null;
      _initialValue.Comparison = Comparison;
      _initialValue.Color1 = Color1;
      _initialValue.Color2 = Color2;
      _initialValue.Color3 = Color3;
      // Icon1 to Icon3 are given values in OnInitializing or the IndicatorType setter. An icon that
      // was never set keeps the widget's current value.
      _initialValue.Icon1 = Icon1 != null ? Icon1.Icon : _initialValue.Icon1;
      _initialValue.Icon2 = Icon2 != null ? Icon2.Icon : _initialValue.Icon2;
      _initialValue.Icon3 = Icon3 != null ? Icon3.Icon : _initialValue.Icon3;

      _initialValue.Statistic = Statistic;
      _initialValue.RaiseAlerts = RaiseAlerts;
    }

    /// <summary>
    /// Runs when the selected data source changes. It rebuilds Fields and NumericFields from the
    /// source and then picks the selected fields again.
    /// </summary>
    protected override void OnDataSourceUpdated(DataSource previousDataSource)
    {
      // Computed before the fields are replaced. Earlier selections are kept only when the new
      // source comes from the same parent as the previous one.
      var isSameParentDataSource = DataSource.IsFromSameParent(previousDataSource);
      // An invalid source leaves empty arrays and clears every selected field. CanOk then returns
      // false because IsDataSourceValid is false.
      if (IsDataSourceValid == false)
      {
        Fields = new FieldViewModel[0];
        NumericFields = new FieldViewModel[0];
        NameField = null;
        Field = null;
        TargetField1 = null;
        TargetField2 = null;
        return;
      }

      // Fields always starts with a blank entry, so it is never empty for a valid source and
      // Fields[0] is that blank entry.
      var fields = new List<FieldViewModel> {new FieldViewModel(null, null)};
      var numericFields = new List<FieldViewModel>();
      foreach (var field in DataSource.Fields)
      {
        var fieldViewModel = new FieldViewModel(field, DataSource);
        fields.Add(fieldViewModel);
        // Only plain numeric fields can be the value or a target. Numeric fields with a coded
        // value domain, and subtype fields, are left out.
        if (field.IsNumeric() && fieldViewModel.HasCodedValueDomain == false && fieldViewModel.IsSubtypeField == false)
          numericFields.Add(fieldViewModel);
      }
      // assign back selected object if still valid
      FieldViewModel  oldSelectedVF = null;
      FieldViewModel oldSelectedValField1 = null;
      FieldViewModel oldSelectedValField2 = null;
      FieldViewModel oldSelectedNameField = null;
      // An old selection is kept only if a field with the same name, and for numeric fields the
      // same type, exists in the new lists. Otherwise it stays null and a default is used below.
      if (isSameParentDataSource)
      {
        if (Field != null)
          oldSelectedVF = numericFields.FirstOrDefault(f => f.Name == Field.Name && f.Field.Type == Field.Field.Type);
        if (TargetField1 != null)
          oldSelectedValField1 = numericFields.FirstOrDefault(f => f.Name == TargetField1.Name && f.Field.Type == TargetField1.Field.Type);
        if (TargetField2 != null)
          oldSelectedValField2 = numericFields.FirstOrDefault(f => f.Name == TargetField2.Name && f.Field.Type == TargetField2.Field.Type);
        if (NameField != null)
          oldSelectedNameField = fields.FirstOrDefault(f => f.Name == NameField.Name);
      }

      Fields = fields.ToArray();
      NumericFields = numericFields.ToArray();

      // Name Field
      if ((DataSource.SupportsDisplayName && Fields.Length > 0))
        NameField = oldSelectedNameField ?? Fields[0];
      else
        NameField = null;
      
      // The selections are cleared before being reassigned. If there are no numeric fields, they
      // stay null and CanOk blocks a statistic that has no Field.
      TargetField1 = null;
      TargetField2 = null;
      Field = null;
      
      if (NumericFields.Length <= 0)
        return;
      
      // Each selection is restored from the old choice when it was found, and otherwise falls back
      // to the first numeric field.
      Field = oldSelectedVF ?? NumericFields[0];
      TargetField1 = oldSelectedValField1 ?? NumericFields[0];
      TargetField2 = oldSelectedValField2 ?? NumericFields[0];
    }

    #region IDataErrorInfo
    /// <summary>
    /// Always null, so only individual properties report errors, through the indexer.
    /// </summary>
    public string Error
    {
      get { return null; }
    }

    /// <summary>
    /// Besides returning an error message, this indexer parses the target strings, updates
    /// TargetValue1 or TargetValue2 and sets the validity flags that CanOk reads. Calls for any
    /// other column only notify CanOk and return null.
    /// </summary>
    public string this[string columnName]
    {
      get
      {
        string result = null;
        if (columnName == "TargetValue1String")
        {
          _isTargetValue1Valid = true;
          double newValue;
          // double.TryParse uses the current culture. When parsing fails, the numeric value keeps
          // its previous value and only the flag marks the text as invalid.
          if (!double.TryParse(TargetValue1String, out newValue))
          {
            result = Res.InvalidNumericValue;
            _isTargetValue1Valid = false;
          }
          else
            TargetValue1 = newValue;
        }
        if (columnName == "TargetValue2String")
        {
          _isTargetValue2Valid = true;
          double newValue;
          if (!double.TryParse(TargetValue2String, out newValue))
          {
            result = Res.InvalidNumericValue;
            _isTargetValue2Valid = false;
          }
          else
            TargetValue2 = newValue;
        }
        // Raised after every validation, so Ok is enabled or disabled as soon as the text changes.
        NotifyPropertyChanged(() => CanOk);
        return result;
      }
    }
    #endregion

    public void ShowHelp()
    {
      // The help page address is the helpUrl app setting with a fixed relative path appended. If
      // that setting is missing, the concatenation uses only the relative path.
      System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(
        System.Configuration.ConfigurationManager.AppSettings["helpUrl"] + "windows-desktop/author/indicator-widget.htm"));
    }
  }
}
