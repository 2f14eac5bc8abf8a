/*
 * Backs the pie chart settings dialog: it edits a cloned widget that serves as a live preview,
 * offers per-purpose lists of the data source's fields, and pushes each choice into that preview
 * before refreshing it. OnDataSourceUpdated rebuilds the field lists, and OnInitializing then
 * restores the widget's saved choices from them. Most setters only store their value while
 * IsInitialized is false, and write to the preview once initialization is done.
 * PreviewPieChartWidget is the shared state that CanOk, GetSelectedFields and IsSortOrderEnabled
 * read. Color ramps load asynchronously and can be flipped as a whole set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector;
using ESRI.ArcGIS.Client;
using SortOrder = ESRI.ArcGIS.AppCore.Widgets.SortOrder;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.PieChart.Config
{
  /// <summary>
  /// Every edit lands on PreviewPieChartWidget, the clone made in the constructor, not on the
  /// widget instance passed in.
  /// </summary>
  internal class PieChartDialogViewModel : SingleDataSourceDialogViewModel
  {
    private FieldViewModel _valueField;
    private FieldViewModel _displayField;
    private FieldViewModel _sortField;
    private FieldViewModel _labelField;
    private Statistic _statistic;
    private ColorRamp _colorRamp;
    private List<ColorRamp> _colorRamps;
    private bool _colorRampsLoaded;
    private bool _areColorsFlipped;
    private bool _isDataTabSelected;
    private bool _isFeatureActionsTabSelected;
    private SortOrder _sortOrder;
    private ChartDisplayType _displayType;

    public PieChartDialogViewModel(IList<DataSource> dataSources, PieChartWidget widget)
    {
      Fields = new ObservableCollection<FieldViewModel>();
      NameFields = new ObservableCollection<FieldViewModel>();
      UniqueValueFields = new ObservableCollection<FieldViewModel>();
      SortFields = new ObservableCollection<FieldViewModel>();
      LabelFields = new ObservableCollection<FieldViewModel>();
      // Each enum's default value leads its option array, so a widget holding unset values matches
      // the first entry.
      DisplayTypes = new[] {default(ChartDisplayType), ChartDisplayType.Attributes, ChartDisplayType.UniqueValues};
      Operations = new[] {default(Statistic), Statistic.Average, Statistic.Min, Statistic.Max};
      SortOrders = new[] {default(SortOrder), SortOrder.Descending};
      // Starts before the preview exists. The already-loaded branch never reads the preview, while
      // the loading branch reads PreviewPieChartWidget only after its await.
      InitColorRamps();
      var preview = new PieChartWidgetViewModel(widget.Clone(), true);
      var dataSourceSelector = new DataSourceSelectorViewModel(dataSources, null);
      Initialize(dataSourceSelector, widget.DataSourceId, preview);
      IsDataTabSelected = true;
    }

    public FieldViewModel ValueField
    {
      get { return _valueField; }
      set
      {
        // An unchanged value returns here, so reselecting the same field causes no preview
        // refresh.
        if (!SetProperty(ref _valueField, value))
          return;

        // Before initialization it is only stored; OnInitializing writes the fields to the preview.
        if (!IsInitialized)
          return;
        // For Features and UniqueValues, GetSelectedFields returns just this field's name, or an
        // empty array when it is null.
        PreviewPieChartWidget.Fields = GetSelectedFields();
        UpdatePreview();

      }
    }

    public FieldViewModel DisplayField
    {
      get { return _displayField; }
      set
      {
        if (!SetProperty(ref _displayField, value))
          return;

        if (!IsInitialized)
          return;
        PreviewPieChartWidget.DisplayField = DisplayField != null ? DisplayField.Name : null;
        ((PieChartWidgetViewModel) Preview).DisplayName = DisplayField == null || DisplayField.Field == null
                                                            ? null
                                                            : StringResources.PreviewDisplayName;
        UpdatePreview();
      }
    }

    public FieldViewModel SortField
    {
      get { return _sortField; }
      set
      {
        if (!SetProperty(ref _sortField, value))
          return;

        if (!IsInitialized)
          return;
        PreviewPieChartWidget.SortField = _sortField != null ? _sortField.Name : null;
        // Sort order availability depends on whether a named sort field is chosen.
        NotifyPropertyChanged(() => IsSortOrderEnabled);
        UpdatePreview();
      }
    }

    public FieldViewModel LabelField
    {
      get { return _labelField; }
      set
      {
        if (!SetProperty(ref _labelField, value))
          return;

        if (!IsInitialized)
          return;

        PreviewPieChartWidget.LabelField = _labelField != null ? _labelField.Name : null;
        UpdatePreview();
      }
    }


    public Statistic Statistic
    {
      get { return _statistic; }
      set
      {
        if (!SetProperty(ref _statistic, value))
          return;

        if (!IsInitialized)
          return;

        PreviewPieChartWidget.Statistic = _statistic;
        UpdatePreview();
      }
    }

    public bool IsSortOrderEnabled
    {
      // UniqueValues charts allow a sort order even without a sort field; otherwise an entry with
      // an empty or null Name counts as no sort field.
      get { return PreviewPieChartWidget.DisplayType == ChartDisplayType.UniqueValues || (SortField != null && !String.IsNullOrEmpty(SortField.Name)); }
    }

    public SortOrder SortOrder
    {
      get { return _sortOrder; }
      set
      {
        // No IsInitialized check here, so during OnInitializing the value is written straight back
        // to the preview it was read from.
        if (!SetProperty(ref _sortOrder, value))
          return;

        PreviewPieChartWidget.SortOrder = SortOrder;
        UpdatePreview();
      }
    }

    public ColorRamp ColorRamp
    {
      get { return _colorRamp; }
      set
      {
        if (!SetProperty(ref _colorRamp, value))
          return;

        // ToArray hands the preview its own array, taken from the ramp's current color order.
        PreviewPieChartWidget.Colors = _colorRamp != null ? _colorRamp.Colors.ToArray() : null;
        UpdatePreview();
      }
    }

    public bool AreColorsFlipped
    {
      get { return _areColorsFlipped; }
      set
      {
        if (!SetProperty(ref _areColorsFlipped, value))
          return;

        if (!IsInitialized)
          return;

        // FlipColors reverses the ramps' color lists in place, so the preview must be given the
        // current ramp's colors again afterwards.
        FlipColors();
        PreviewPieChartWidget.Colors = _colorRamp != null ? _colorRamp.Colors.ToArray() : null;
        UpdatePreview();
      }
    }

    public bool IsDataTabSelected
    {
      get { return _isDataTabSelected; }
      set { SetProperty(ref _isDataTabSelected, value); }
    }

    public bool IsFeatureActionsTabSelected
    {
      get { return _isFeatureActionsTabSelected; }
      set { SetProperty(ref _isFeatureActionsTabSelected, value); }
    }

    public ChartDisplayType[] DisplayTypes { get; private set; }
    public Statistic[] Operations { get; private set; }
    public SortOrder[] SortOrders { get; private set; }
    public ObservableCollection<FieldViewModel> Fields { get; private set; }
    public ObservableCollection<FieldViewModel> NameFields { get; private set; }
    public ObservableCollection<FieldViewModel> UniqueValueFields { get; private set; }
    public ObservableCollection<FieldViewModel> SortFields { get; private set; }
    public ObservableCollection<FieldViewModel> LabelFields { get; private set; }
    /// <summary>
    /// Created in OnInitializing from the preview's cutoff and watched by Cutoff_PropertyChanged.
    /// </summary>
    public IntegerValidation Cutoff { get; private set; }
    public FeatureActionListViewModel FeatureActionList { get; private set; }
    public FeatureActionComboViewModel FeatureActionCombo { get; private set; }

    public List<ColorRamp> ColorRamps
    {
      get { return _colorRamps; }
      private set
      {
        SetProperty(ref _colorRamps, value);
      }
    }

    public bool ColorRampsLoaded 
    {
      get { return _colorRampsLoaded; }
      private set
      {
        SetProperty(ref _colorRampsLoaded, value);
      }
    }

    public PieChartWidget PreviewPieChartWidget
    {
      get { return Preview.Widget as PieChartWidget; }
    }

    /// <summary>
    /// Example: an Attributes chart with no checked field returns false. A UniqueValues chart needs
    /// a value field and a valid cutoff. Display types without a case need only a valid data
    /// source.
    /// </summary>
    public override bool CanOk
    {
      get
      {
        if (!IsDataSourceValid)
          return false;

        switch (PreviewPieChartWidget.DisplayType)
        {
          case ChartDisplayType.Attributes:
            if (!Fields.Any(field => field.IsSelected)) 
              return false;
            break;
          case ChartDisplayType.Features:
          case ChartDisplayType.UniqueValues:
            if (ValueField == null)
              return false;
            if (!Cutoff.IsValid)
              return false;
            break;
        }
        return true;
      }
    }

    public override void Ok()
    {
      // Attributes charts carry no feature actions, so all of them are excluded and the click
      // action is reset to none before the base commits.
      if (DisplayType == ChartDisplayType.Attributes)
      {
        FeatureActionList.ExcludeAll();
        FeatureActionCombo.SelectedFeatureAction = FeatureActionCombo.NoneAction;
      }
      base.Ok();
    }

    private void FieldViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Any field property change can affect CanOk, but the preview's field list is rebuilt only
      // when the IsSelected state changes.
      if (!IsInitialized)
        return;
      NotifyPropertyChanged(() => CanOk);
      if (!e.PropertyNameIs(() => ((FieldViewModel) sender).IsSelected)) 
        return;
      PreviewPieChartWidget.Fields = GetSelectedFields();
      UpdatePreview();
    }

    private void Cutoff_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only Value changes reach the preview, and CanOk is re-raised because it checks
      // Cutoff.IsValid.
      if (!e.PropertyNameIs(() => Cutoff.Value)) 
        return;
      PreviewPieChartWidget.Cutoff = Cutoff.Value;
      UpdatePreview();
      NotifyPropertyChanged(() => CanOk);

    }

    private async void InitColorRamps()
    {
      // Uses the Visual8Classes set, or Continuous when that is missing. ColorRamp is not chosen
      // here, because OnInitializing picks ColorRamps[0] once it sees ColorRampsLoaded.
      if (ColorRampSet.AreColorRampSetsLoaded)
      {
        var loadedColorRampSet = ColorRampSet.GetDefaultColorRampSet(ColorRampSetKey.Visual8Classes) ??
          ColorRampSet.GetDefaultColorRampSet(ColorRampSetKey.Continuous);
        ColorRamps = loadedColorRampSet.ColorRamps;
        ColorRampsLoaded = true;
        return;
      }

      await ColorRampSet.LoadColorRampSets();

      var colorRampSet = ColorRampSet.GetDefaultColorRampSet(ColorRampSetKey.Visual8Classes) ??
        ColorRampSet.GetDefaultColorRampSet(ColorRampSetKey.Continuous);
      ColorRamps = colorRampSet.ColorRamps;
      // After a real load, a ramp not yet chosen is built from the preview's colors only when
      // there are two or more of them. Example: a widget with one saved color gets ColorRamps[0].
      if (ColorRamp == null)
        if (PreviewPieChartWidget.Colors != null && PreviewPieChartWidget.Colors.Length > 1)
          ColorRamp = new ColorRamp() { Colors = new List<Color>(PreviewPieChartWidget.Colors) };
        else
          ColorRamp = ColorRamps[0];
      ColorRampsLoaded = true;
    }

    private void FlipColors()
    {
      // ToList copies the list but not the ramps. A custom ramp built from the widget's colors is
      // not in ColorRamps, so it is added to the copy and flipped along with the rest, keeping the
      // selection and the list in the same orientation.
      if (!ColorRampsLoaded || ColorRamps == null)
        return;
      var colorRamps = ColorRamps.ToList();
      if (!ColorRamps.Contains(ColorRamp))
        colorRamps.Add(ColorRamp);
      foreach (var colorRamp in colorRamps)
        Flip(colorRamp);
    }

    private static void Flip(ColorRamp colorRamp)
    {
      if (colorRamp == null || colorRamp.Colors == null) 
        return;
      // Reverse changes the existing list in place. The new list then gives Colors a different
      // instance holding the reversed order.
      colorRamp.Colors.Reverse();
      colorRamp.Colors = new List<Color>(colorRamp.Colors);
    }

    private void FeatureActionsUpdated(object sender, EventArgs e)
    {
      // Replaces the preview's actions with those currently included in the list.
      PreviewPieChartWidget.FeatureActions = FeatureActionList.GetIncludedFeatureActions();
    }

    private void FeatureActionCombo_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // SelectedFeatureAction is read without a null check, so the combo is expected to always
      // hold an entry, such as NoneAction.
      if (e.PropertyNameIs(() => FeatureActionCombo.SelectedFeatureAction))
        PreviewPieChartWidget.ClickFeatureAction = FeatureActionCombo.SelectedFeatureAction.FeatureAction;
    }

    private static FieldViewModel FindField(IEnumerable<FieldViewModel> fields, string fieldName, FieldViewModel defaultField)
    {
      // Example: a null or empty name, or a name not present in fields, both return defaultField.
      if (String.IsNullOrEmpty(fieldName))
        return defaultField;
      var field = fields.FirstOrDefault(f => f.Name == fieldName);
      return field ?? defaultField;
    }

    /// <summary>
    /// Runs while IsInitialized is false, so these setters only store the values; the chosen
    /// fields are then written to the preview widget.
    /// </summary>
    protected override void OnInitializing()
    {
      // While IsInitialized is false, the DisplayType and Statistic setters only store the values
      // read from the preview.
      DisplayType = PreviewPieChartWidget.DisplayType;
      SortOrder = PreviewPieChartWidget.SortOrder;
      Statistic = PreviewPieChartWidget.Statistic;
      Cutoff = new IntegerValidation(PreviewPieChartWidget.Cutoff, this);
      Cutoff.PropertyChanged += Cutoff_PropertyChanged;
      // Saved widget colors take priority; otherwise the first loaded ramp is used, and no ramp at
      // all if loading has not finished.
      if (PreviewPieChartWidget.Colors != null)
        ColorRamp = new ColorRamp(){Colors = new List<Color>(PreviewPieChartWidget.Colors)};
      else if (ColorRampsLoaded)
        ColorRamp = ColorRamps[0];
      else
        ColorRamp = null;
      FeatureActionList = new FeatureActionListViewModel(PreviewPieChartWidget.FeatureActions);
      FeatureActionList.FeatureActionsUpdated += FeatureActionsUpdated;
      FeatureActionCombo = new FeatureActionComboViewModel(PreviewPieChartWidget.ClickFeatureAction);
      FeatureActionCombo.PropertyChanged += FeatureActionCombo_PropertyChanged;

      // Without a valid data source the field lists hold only placeholders, so no field choices
      // are restored.
      if (!IsDataSourceValid)
        return;

      switch (PreviewPieChartWidget.DisplayType)
      {
        // Attributes charts restore checkmarks by name. Features and UniqueValues restore the
        // first saved field from their own list, falling back to that list's first entry.
        case ChartDisplayType.Attributes:
          if (PreviewPieChartWidget.Fields != null)
            foreach (var selectedField in Fields.Where(f => PreviewPieChartWidget.Fields.Contains(f.Name)))
              selectedField.IsSelected = true;
          break;
        case ChartDisplayType.Features:
          if (PreviewPieChartWidget.Fields != null && PreviewPieChartWidget.Fields.Length > 0 && Fields.Count > 0)
            ValueField = FindField(Fields, PreviewPieChartWidget.Fields[0], Fields[0]);
          else if (Fields.Count > 0)
            ValueField = Fields[0];
          break;
        case ChartDisplayType.UniqueValues:
          if (PreviewPieChartWidget.Fields != null && PreviewPieChartWidget.Fields.Length > 0 && UniqueValueFields.Count > 0)
            ValueField = FindField(UniqueValueFields, PreviewPieChartWidget.Fields[0], UniqueValueFields[0]);
          else if (UniqueValueFields.Count > 0)
            ValueField = UniqueValueFields[0];
          break;
      }
      // Done once here because the ValueField setter skips the preview before initialization.
      PreviewPieChartWidget.Fields = GetSelectedFields();
      if (DataSource.SupportsDisplayName && !String.IsNullOrEmpty(PreviewPieChartWidget.DisplayField))
      {
        // A saved display field that no longer exists leaves DisplayField as OnDataSourceUpdated
        // set it.
        var displayField = NameFields.FirstOrDefault(f => f.Name == PreviewPieChartWidget.DisplayField);
        if (displayField != null)
          DisplayField = displayField;
      }
      // Index 0 of SortFields and LabelFields is the none entry added in OnDataSourceUpdated, so
      // missing names fall back to none. These lists must already be filled.
      SortField = FindField(SortFields, PreviewPieChartWidget.SortField, SortFields[0]);
      LabelField = FindField(LabelFields, PreviewPieChartWidget.LabelField, LabelFields[0]);
    }

    protected override void OnDataSourceUpdated(DataSource previousDataSource)
    {
      PreviewPieChartWidget.DataSourceId = DataSource != null ? DataSource.Id : null;
      // Previous selections are kept only for a data source from the same parent, and are matched
      // by field name because the FieldViewModel instances are rebuilt.
      var isFromSameParent = DataSource.IsFromSameParent(previousDataSource);
      foreach (var field in Fields)
        field.PropertyChanged -= FieldViewModel_PropertyChanged;
      FieldViewModel previousValueField = null;
      FieldViewModel previousSortField = null;
      FieldViewModel previousDisplayField = null;
      FieldViewModel previousLabelField = null;
      if (isFromSameParent)
      {
        previousValueField = ValueField;
        previousSortField = SortField;
        previousDisplayField = DisplayField;
        previousLabelField = LabelField;
      }
      // A snapshot of the old entries, used later to copy checkmarks across by name.
      var prevFieldsList = Fields.ToList();
      Fields.Clear();
      NameFields.Clear();
      UniqueValueFields.Clear();
      SortFields.Clear();
      LabelFields.Clear();
      // One shared none entry heads NameFields, SortFields and LabelFields, so choosing it is a
      // reference match.
      var none = new FieldViewModel(null, null);
      NameFields.Add(none);
      SortFields.Add(none);
      LabelFields.Add(none);

      if (!IsDataSourceValid)
      {
        // An invalid data source leaves only the placeholders, so every selection is reset.
        DisplayField = null;
        SortField = none;
        LabelField = none;
        ValueField = null;
        return;
      }
      foreach (var field in DataSource.Fields)
      {
        var fieldViewModel = new FieldViewModel(field, DataSource);
        NameFields.Add(fieldViewModel);
        // Fields takes numeric fields that have neither a coded value domain nor a subtype role.
        // Example: a string field goes into NameFields, UniqueValueFields, LabelFields and
        // SortFields, but never into Fields.
        if (field.IsNumeric() && !fieldViewModel.HasCodedValueDomain && !fieldViewModel.IsSubtypeField)
        {
          fieldViewModel.PropertyChanged += FieldViewModel_PropertyChanged;
          Fields.Add(fieldViewModel);
        }
        if (field.IsNumeric() || field.Type == Field.FieldType.String)
          UniqueValueFields.Add(fieldViewModel);
        if (field.IsNumeric() || field.Type == Field.FieldType.String || field.Type == Field.FieldType.Date ||
            field.Type == Field.FieldType.OID)
        {
          LabelFields.Add(fieldViewModel);
          SortFields.Add(fieldViewModel);
        }
      }
      if (isFromSameParent)
      {
        if (previousValueField != null)
          previousValueField = Fields.FirstOrDefault(f => f.Name == previousValueField.Name);
        if (previousSortField != null)
          previousSortField = SortFields.FirstOrDefault(f => f.Name == previousSortField.Name);
        if (previousDisplayField != null)
          previousDisplayField = NameFields.FirstOrDefault(f => f.Name == previousDisplayField.Name);
        if (previousLabelField != null)
          previousLabelField = LabelFields.FirstOrDefault(f => f.Name == previousLabelField.Name);
      }
      switch (PreviewPieChartWidget.DisplayType)
      {
        case ChartDisplayType.Features:
          ValueField = previousValueField ?? (Fields.Count > 0 ? Fields[0] : null);
          break;
        case ChartDisplayType.UniqueValues:
          ValueField = previousValueField ?? (UniqueValueFields.Count > 0 ? UniqueValueFields[0] : null);
          break;
        case ChartDisplayType.Attributes:
          // Checked fields are not carried over here, so once initialized the preview's list is
          // cleared. Matching checkmarks are restored below when the parent is the same.
          if (IsInitialized)
            PreviewPieChartWidget.Fields = null;
          break;
      }
      if (isFromSameParent)
        foreach (var fld in Fields)
        {
          // Each restored checkmark raises FieldViewModel_PropertyChanged, which refreshes the
          // preview once initialized.
          var prevField = prevFieldsList.FirstOrDefault(f => f.Name == fld.Name);
          if (prevField != null)
            fld.IsSelected = prevField.IsSelected;
        }

      // DisplayField stays null for sources without display-name support, so the none entry is
      // used only when names are supported.
      DisplayField = previousDisplayField ?? (DataSource.SupportsDisplayName ? none : null);
      SortField = previousSortField ?? none;
      LabelField = previousLabelField ?? none;
    }

    private string[] GetSelectedFields()
    {
      List<string> selectedFields = new List<string>();
      // Display types without a case produce an empty array.
      switch (PreviewPieChartWidget.DisplayType)
      {
        case ChartDisplayType.Features:
        case ChartDisplayType.UniqueValues:
          if (ValueField != null)
            selectedFields.Add(ValueField.Name);
          break;
        case ChartDisplayType.Attributes:
          selectedFields.AddRange(Fields.Where(f => f.IsSelected).Select(f => f.Name));
          break;
      }
      return selectedFields.ToArray();
    }

    public ChartDisplayType DisplayType
    {
      get { return _displayType; }
      set
      {
        if (!SetProperty(ref _displayType, value))
          return;

        if (!IsInitialized)
          return;

        PreviewPieChartWidget.DisplayType = DisplayType;
        // The switch is wrapped in SuspendUpdatePreview, and the single UpdatePreview after it
        // refreshes the preview once the switch's setters and handlers have run.
        SuspendUpdatePreview = true;
        switch (DisplayType)
        {
          case ChartDisplayType.Attributes:
            // If the old value field is also in Fields, it stays checked as an attribute before
            // ValueField is cleared.
            if (ValueField != null)
              ValueField.IsSelected = true;
            ValueField = null;
            // For Attributes and UniqueValues, an open feature actions tab is switched back to the
            // data tab. Only Features keeps it.
            if (IsFeatureActionsTabSelected)
            {
              IsFeatureActionsTabSelected = false;
              IsDataTabSelected = true;
            }
            break;
          case ChartDisplayType.Features:
            // Unchecks every checked field, because Features and UniqueValues charts use
            // ValueField instead.
            var notSelected = Fields.Where(f => f.IsSelected);
            foreach (var fld in notSelected)
              fld.IsSelected = false;
            ValueField = Fields.Count > 0 ? Fields[0] : null;
            break;
          case ChartDisplayType.UniqueValues:
            notSelected = Fields.Where(f => f.IsSelected);
            foreach (var fld in notSelected)
              fld.IsSelected = false;
            ValueField = UniqueValueFields.Count > 0 ? UniqueValueFields[0] : null;
            if (IsFeatureActionsTabSelected)
            {
              IsFeatureActionsTabSelected = false;
              IsDataTabSelected = true;
            }
            break;
        }
        SuspendUpdatePreview = false;
        UpdatePreview();
        NotifyPropertyChanged(()=>IsSortOrderEnabled);
        NotifyPropertyChanged(()=>CanOk);
      }
    }

    public void ShowHelp()
    {
      // A missing helpUrl setting is null, and concatenation with null yields only the relative
      // page path.
      Process.Start(new ProcessStartInfo(ConfigurationManager.AppSettings["helpUrl"] +
                                         "windows-desktop/author/pie-chart-widget.htm"));
    }
  }
}
