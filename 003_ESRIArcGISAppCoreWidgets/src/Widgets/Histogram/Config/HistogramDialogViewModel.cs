/*
 * Configures a histogram widget by editing a cloned preview copy and refreshing that preview as
 * the user changes settings. The constructor builds the preview and a data source selector, then
 * hands both to Initialize. OnDataSourceUpdated rebuilds the numeric field list and the
 * display-name list, and tries to keep earlier picks. OnInitializing fills in default bounds and
 * creates the interval and min/max validators. Because it reads Fields and NameFields, those lists
 * must already be filled when it runs. Property setters write into the preview widget and call
 * UpdatePreview only once IsInitialized is true, and Ok copies the chosen feature actions in
 * before the base completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.Client;
using Field = ESRI.ArcGIS.Client.Field;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Histogram.Config
{
  internal class HistogramDialogViewModel : SingleDataSourceDialogViewModel
  {
    private IList<FieldViewModel> _fields;
    private FieldViewModel _field;
    private FieldViewModel[] _nameFields;
    private FieldViewModel _nameField;
    private BarChartAxisValueType _minValueType;
    private BarChartAxisValueType _maxValueType;

    /// <summary>
    /// Create an instance of HistogramDialogViewModel.
    /// </summary>
    public HistogramDialogViewModel(IList<DataSource> dataSources, HistogramWidget widget)
    {
      // These are the only two choices offered for both the min and the max axis bound.
      AxisValueTypes = new[] { BarChartAxisValueType.Computed, BarChartAxisValueType.Explicit };
      // The dialog edits a clone, so its changes go to a copy and not to the widget that was
      // passed in.
      HistogramWidgetViewModel previewViewModel = new HistogramWidgetViewModel(widget.Clone()) { IsPreview = true };
      var selector = new Common.DataSourceSelector.DataSourceSelectorViewModel(dataSources, null);
      Initialize(selector, widget.DataSourceId, previewViewModel);
    }

    /// <summary>
    /// Get the preview widget.
    /// </summary>
    public HistogramWidget PreviewHistogramWidget
    {
      // The cast returns null if the preview's widget is not a HistogramWidget.
      get { return Preview.Widget as HistogramWidget; }
    }

    /// <summary>
    /// Fields that can be used for the displayed name..
    /// </summary>
    public FieldViewModel[] NameFields
    {
      get { return _nameFields; }
      private set
      {
        SetProperty(ref _nameFields, value);
      }
    }

    /// <summary>
    /// Selected field name.
    /// </summary>
    public FieldViewModel NameField
    {
      get { return _nameField; }
      set
      {
        // If SetProperty reports no change, nothing else runs, so the preview is not redrawn for
        // the same value.
        if (!SetProperty(ref _nameField, value))
        {
          return;
        }

        // During setup only the backing field changes, and OnInitializing copies the selection
        // into the preview itself.
        if (!IsInitialized)
        {
          return;
        }

        // The blank first entry in NameFields has a null Field, so choosing it clears the
        // preview's display name.
        PreviewHistogramWidget.DisplayField = NameField != null ? NameField.Name : null;
        ((HistogramWidgetViewModel) Preview).DisplayName = NameField == null || NameField.Field == null
          ? null
          : StringResources.PreviewDisplayName;
        UpdatePreview();
      }
    }

    /// <summary>
    /// Fields.
    /// </summary>
    public IList<FieldViewModel> Fields
    {
      get { return _fields; }
      private set
      {
        SetProperty(ref _fields, value);
      }
    }

    /// <summary>
    /// Selected field.
    /// </summary>
    public FieldViewModel Field
    {
      get { return _field; }
      set
      {
        if (!SetProperty(ref _field, value))
        {
          return;
        }

        if (!IsInitialized)
        {
          return;
        }

        PreviewHistogramWidget.Field = _field != null ? _field.Name : null;
        UpdatePreview();

        // CanOk needs a non-null Field, so the OK button state is raised again here.
        NotifyPropertyChanged(() => CanOk);
      }
    }

    public FeatureActionListViewModel FeatureActionList { get; private set; }

    public FeatureActionComboViewModel FeatureActionCombo { get; private set; }
    /// <summary>
    /// Get the color gallery.
    /// </summary>
    public ColorGalleryViewModel ColorGallery
    {
      get
      {
        // Each get builds a new gallery whose getter and setter lambdas read and write the preview
        // widget's Color directly.
        return new ColorGalleryViewModel(StringResources.Color,
          () => PreviewHistogramWidget.Color,
          color => PreviewHistogramWidget.Color = color,
          true);
      }
    }

    /// <summary>
    /// Interval count.
    /// </summary>
    public IntegerValidation IntervalCount { get; private set; }

    /// <summary>
    /// The axis value types.
    /// </summary>
    public BarChartAxisValueType[] AxisValueTypes { get; private set; }

    /// <summary>
    /// When a valid min is switched to Explicit while an explicit max is smaller, the min is raised
    /// to equal the max. For example, min 15 and max 10 give a min of 10. In that branch the
    /// preview is not written here; MinValue_PropertyChanged writes it with the type already
    /// stored. An invalid explicit min leaves the preview unchanged.
    /// </summary>
    public BarChartAxisValueType MinValueType
    {
      get { return _minValueType; }
      set
      {
        if (!SetProperty(ref _minValueType, value))
        {
          return;
        }

        if (IsMinValid)
        {
          if (value == BarChartAxisValueType.Explicit && IsMaxValid && !IsMinValueLessThanMaxValue)
          {
            MinValue.Value = MaxValue.Value;
          }
          else
          {
            PreviewHistogramWidget.MinValue = new BarChartAxisValue { Type = value, Value = MinValue.Value };
          }
        }

        // Validity depends on the bound types as well as the values, so both value strings and
        // CanOk are raised after any type change.
        MinValue.NotifyPropertyChanged(() => MinValue.ValueString);
        MaxValue.NotifyPropertyChanged(() => MaxValue.ValueString);
        NotifyPropertyChanged(() => CanOk);
      }
    }

    public DoubleValidation MinValue { get; private set; }

    /// <summary>
    /// This mirrors MinValueType: switching to Explicit lowers the max to the min when the max is
    /// smaller, and otherwise writes the preview directly.
    /// </summary>
    public BarChartAxisValueType MaxValueType
    {
      get { return _maxValueType; }
      set
      {
        if (!SetProperty(ref _maxValueType, value))
        {
          return;
        }

        if (IsMaxValid)
        {
          if (value == BarChartAxisValueType.Explicit && IsMinValid && !IsMinValueLessThanMaxValue)
          {
            MaxValue.Value = MinValue.Value;
          }
          else
          {
            PreviewHistogramWidget.MaxValue = new BarChartAxisValue { Type = value, Value = MaxValue.Value };
          }
        }

        MinValue.NotifyPropertyChanged(() => MinValue.ValueString);
        MaxValue.NotifyPropertyChanged(() => MaxValue.ValueString);
        NotifyPropertyChanged(() => CanOk);
      }
    }

    public DoubleValidation MaxValue { get; private set; }

    /// <summary>
    /// A computed bound ignores whatever value was typed, so it always counts as valid.
    /// </summary>
    private bool IsMinValid
    {
      get { return MinValueType == BarChartAxisValueType.Computed || MinValue.IsValid; }
    }

    private bool IsMaxValid
    {
      get { return MaxValueType == BarChartAxisValueType.Computed || MaxValue.IsValid; }
    }

    /// <summary>
    /// The order is only checked when both bounds are explicit, and equal values pass.
    /// </summary>
    private bool IsMinValueLessThanMaxValue
    {
      get
      {
        return MinValueType == BarChartAxisValueType.Computed || MaxValueType == BarChartAxisValueType.Computed ||
               MinValue.Value <= MaxValue.Value;
      }
    }

    /// <summary>
    /// Gets a value to determine whether clicking the OK button can close the dialog.
    /// </summary>
    public override bool CanOk
    {
      // The bounds count only through IsMinValid and IsMaxValid, which read the validators'
      // IsValid.
      get { return IsDataSourceValid && Field != null && IntervalCount.IsValid && IsMinValid && IsMaxValid; }
    }

    /// <summary>
    /// Set the widget's properties in the preview based off the dialog's current data.
    /// </summary>
    public override void Ok()
    {
      // FeatureActionList stays null when OnInitializing found no valid data source.
      if (FeatureActionList != null)
      {
        PreviewHistogramWidget.FeatureActions = FeatureActionList.GetIncludedFeatureActions();
      }
      base.Ok();
    }

    protected override void OnInitializing()
    {
      if (string.IsNullOrEmpty(PreviewHistogramWidget.Caption))
      {
        PreviewHistogramWidget.Caption = StringResources.NewHistogram;
      }

      if (PreviewHistogramWidget.MinValue == null)
      {
        // The default min is an explicit 0 and the default max is computed, while still holding 10
        // in case the user switches it to Explicit.
        PreviewHistogramWidget.MinValue = new BarChartAxisValue { Type = BarChartAxisValueType.Explicit, Value = 0 };
      }

      if (PreviewHistogramWidget.MaxValue == null)
      {
        PreviewHistogramWidget.MaxValue = new BarChartAxisValue { Type = BarChartAxisValueType.Computed, Value = 10 };
      }

      // ValidateIntervalValue flags counts above 20.
      IntervalCount = new IntegerValidation(PreviewHistogramWidget.IntervalCount, this, ValidateIntervalValue);
      IntervalCount.PropertyChanged += Interval_PropertyChanged;

      // The backing fields are assigned directly because the MinValueType and MaxValueType setters
      // read MinValue and MaxValue, which do not exist yet.
      _minValueType = PreviewHistogramWidget.MinValue.Type;
      MinValue = new DoubleValidation(PreviewHistogramWidget.MinValue.Value, this, ValidateMinMaxValues);
      MinValue.PropertyChanged += MinValue_PropertyChanged;

      _maxValueType = PreviewHistogramWidget.MaxValue.Type;
      MaxValue = new DoubleValidation(PreviewHistogramWidget.MaxValue.Value, this, ValidateMinMaxValues);
      MaxValue.PropertyChanged += MaxValue_PropertyChanged;

      // Without a valid data source, feature actions and field selection are not set up.
      if (!IsDataSourceValid)
      {
        return;
      }

      FeatureActionList = new FeatureActionListViewModel(PreviewHistogramWidget.FeatureActions);
      FeatureActionList.FeatureActionsUpdated += FeatureActionsUpdated;

      FeatureActionCombo = new FeatureActionComboViewModel(PreviewHistogramWidget.ClickFeatureAction);
      FeatureActionCombo.PropertyChanged += FeatureActionCombo_PropertyChanged;

      FieldViewModel field = null;
      if (!string.IsNullOrEmpty(PreviewHistogramWidget.Field))
      {
        // A stored field is matched by name only here.
        field = Fields.FirstOrDefault(f => f.Name == PreviewHistogramWidget.Field);
      }

      if (field != null)
      {
        Field = field;
      }

      // The setter skipped the preview before initialization, so the current Field is pushed
      // explicitly. If the stored field was not found, this may be a default that
      // OnDataSourceUpdated picked, and it replaces the stored name.
      PreviewHistogramWidget.Field = Field != null ? Field.Name : null;

      if (DataSource.SupportsDisplayName && NameFields.Length > 0)
      {
        // A stored display field selects its matching entry. Otherwise the current NameField is
        // copied into the preview, as the setter would do after initialization.
        if (!string.IsNullOrEmpty(PreviewHistogramWidget.DisplayField))
        {
          FieldViewModel nameField = NameFields.FirstOrDefault(f => f.Name == PreviewHistogramWidget.DisplayField);
          if (nameField != null)
          {
            NameField = nameField;
          }
        }
        else
        {
          PreviewHistogramWidget.DisplayField = NameField != null ? NameField.Name : null;
          ((HistogramWidgetViewModel) Preview).DisplayName = NameField == null || NameField.Field == null
            ? null
            : StringResources.PreviewDisplayName;
        }
      }
    }

    private void FeatureActionCombo_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyNameIs(() => FeatureActionCombo.SelectedFeatureAction))
      {
        PreviewHistogramWidget.ClickFeatureAction = FeatureActionCombo.SelectedFeatureAction.FeatureAction;
      }
    }

    private void FeatureActionsUpdated(object sender, EventArgs e)
    {
      // This keeps the preview's feature actions in step with each edit to the list.
      PreviewHistogramWidget.FeatureActions = FeatureActionList.GetIncludedFeatureActions();
    }

    /// <summary>
    /// Called when the data source of the widget has been updated.
    /// </summary>
    /// <param name="previousDataSource">The previous data source.</param>
    protected override void OnDataSourceUpdated(DataSource previousDataSource)
    {
      PreviewHistogramWidget.DataSourceId = DataSource != null ? DataSource.Id : null;

      // This decides whether the previous Field and NameField picks may carry over to the new
      // field lists.
      bool sameDataSource = DataSource.IsFromSameParent(previousDataSource);

      // With no valid source, both lists are emptied and both selections cleared, which also makes
      // CanOk false.
      if (!IsDataSourceValid)
      {
        Fields = new List<FieldViewModel>();
        NameFields = new FieldViewModel[0];
        Field = null;
        NameField = null;
        return;
      }

      var fieldsTemp = new List<FieldViewModel>();
      // The name list always starts with a blank entry meaning no display name. For example, a
      // text field A and a double field B give NameFields [blank, A, B] and Fields [B]. B is left
      // out of Fields if it has a coded value domain or is the subtype field.
      var nameFieldsTemp = new List<FieldViewModel> { new FieldViewModel(null, null) };

      foreach (Field field in DataSource.Fields)
      {
        var fieldViewModel = new FieldViewModel(field, DataSource);
        nameFieldsTemp.Add(fieldViewModel);
        if (field.IsNumeric() && !fieldViewModel.HasCodedValueDomain && !fieldViewModel.IsSubtypeField)
        {
          // The entry in Fields is a separate FieldViewModel instance from the one added to
          // NameFields.
          fieldsTemp.Add(new FieldViewModel(field, DataSource));
        }
      }

      FieldViewModel fieldTemp = null;
      FieldViewModel nameFieldTemp = null;
      if (sameDataSource)
      {
        if (Field != null)
        {
          // A carried-over field must match both name and type, so a field whose type changed
          // falls back to the default.
          fieldTemp =
            fieldsTemp.FirstOrDefault(f => f.Name == Field.Name && f.Field.Type == Field.Field.Type);
        }

        if (NameField != null)
        {
          nameFieldTemp = nameFieldsTemp.FirstOrDefault(f => f.Name == NameField.Name);
        }
      }

      Fields = fieldsTemp;
      NameFields = nameFieldsTemp.ToArray();
      // The fallback is the first numeric field, or null when there is none.
      Field = fieldTemp != null ? fieldTemp : Fields.Count > 0 ? Fields[0] : null;
      // After a valid source NameFields always holds at least the blank entry. NameField becomes
      // the kept entry, or the blank entry if none was kept.
      if (DataSource.SupportsDisplayName && NameFields.Length > 0)
      {
        NameField = (nameFieldTemp != null) ? nameFieldTemp : NameFields[0];
      }
      else
      {
        NameField = null;
      }
    }

    private void Interval_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (!e.PropertyNameIs(() => IntervalCount.Value))
      {
        return;
      }

      // Counts above 20 never reach the preview and the validator shows an error instead. For
      // example, 25 leaves the previous count drawn.
      if (IntervalCount.Value > 20)
      {
        return;
      }

      PreviewHistogramWidget.IntervalCount = IntervalCount.Value;
      UpdatePreview();
    }

    private void ValidateIntervalValue()
    {
      IntervalCount.SetError(IntervalCount.Value <= 20 ? null : StringResources.InvalidInterval);
    }

    /// <summary>
    /// Each validator gets the ordering error, whichever bound changed.
    /// </summary>
    private void ValidateMinMaxValues()
    {
      MinValue.SetError(IsMinValueLessThanMaxValue ? null : StringResources.MinSmallerThanMax);
      MaxValue.SetError(IsMinValueLessThanMaxValue ? null : StringResources.MaxGreaterThanMin);
    }

    private void MinValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (!e.PropertyNameIs(() => MinValue.Value))
      {
        return;
      }

      // A new BarChartAxisValue is assigned instead of changing Value in place, so the change goes
      // through the widget's MinValue setter.
      PreviewHistogramWidget.MinValue = new BarChartAxisValue { Type = MinValueType, Value = MinValue.Value };

      UpdatePreview();
    }

    private void MaxValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (!e.PropertyNameIs(() => MaxValue.Value))
      {
        return;
      }

      PreviewHistogramWidget.MaxValue = new BarChartAxisValue { Type = MaxValueType, Value = MaxValue.Value };

      UpdatePreview();
    }

    public void ShowHelp()
    {
      // The page path is appended to the helpUrl app setting, and the result is started as a
      // process.
      System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(
        System.Configuration.ConfigurationManager.AppSettings["helpUrl"] +
        "windows-desktop/author/histogram-widget.htm"));
    }
  }
}
