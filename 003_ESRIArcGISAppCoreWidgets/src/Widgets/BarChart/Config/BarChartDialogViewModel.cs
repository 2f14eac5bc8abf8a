/*
 * Edits a bar chart's settings through a preview built on a cloned widget, writing each choice to
 * that clone and refreshing the preview. Choosing a data source rebuilds three field lists and
 * resets the value and label choices. OnInitializing then restores the clone's saved choices into
 * those lists. Until IsInitialized is true, setters only store their value. After that, display
 * type, value field and checked fields all feed UpdateFields, which writes the clone's Fields and
 * re-raises CanOk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.BarChart.Config
{
  /// <summary>
  /// Bar chart settings on a clone of the widget, shown in a preview: the data source, the display
  /// type, its value field (or checked fields for Attributes), statistic, label field, cutoff and
  /// the feature actions.
  /// </summary>
  internal class BarChartDialogViewModel : SingleDataSourceDialogViewModel
  {
    private FieldViewModel _valueField;
    private FieldViewModel _labelField;
    private Statistic _statistic;
    private ChartDisplayType _displayType;

    public BarChartDialogViewModel(IList<DataSource> dataSources, BarChartWidget widget)
    {
      Fields = new ObservableCollection<FieldViewModel>();
      UniqueValueFields = new ObservableCollection<FieldViewModel>();
      LabelFields = new ObservableCollection<FieldViewModel>();
      DisplayTypes = new[] { ChartDisplayType.Features, ChartDisplayType.Attributes, ChartDisplayType.UniqueValues };
      Operations = new[] { Statistic.Sum, Statistic.Average, Statistic.Min, Statistic.Max };
      // Every edit below goes to this clone through PreviewBarChartWidget, so this view model
      // never writes the widget passed in.
      var preview = new BarChartWidgetViewModel(widget.Clone(), true);
      Initialize(new DataSourceSelectorViewModel(dataSources, null), widget.DataSourceId, preview);
    }

    public BarChartWidget PreviewBarChartWidget
    {
      get { return Preview.Widget as BarChartWidget; }
    }

    public ChartDisplayType[] DisplayTypes { get; private set; }
    public Statistic[] Operations { get; private set; }
    /// <summary>
    /// These are numeric fields without a coded value domain that are not the subtype field. They
    /// are the value choices for Features and the checkable fields for Attributes.
    /// </summary>
    public ObservableCollection<FieldViewModel> Fields { get; private set; }
    public ObservableCollection<FieldViewModel> UniqueValueFields { get; private set; }
    public ObservableCollection<FieldViewModel> LabelFields { get; private set; }
    public IntegerValidation Cutoff { get; private set; }
    public FeatureActionListViewModel FeatureActionList { get; private set; }
    public FeatureActionComboViewModel FeatureActionCombo { get; private set; }

    public ChartDisplayType DisplayType
    {
      get { return _displayType; }
      set
      {
        if (!SetProperty(ref _displayType, value) || !IsInitialized)
          return;
        PreviewBarChartWidget.DisplayType = value;
        // Checks are cleared and the new value field is picked while the preview is suspended. The
        // closing UpdateFields then writes the final field set once.
        SuspendUpdatePreview = true;
        foreach (var field in Fields.Where(f => f.IsSelected))
          field.IsSelected = false;
        var valueFields = value == ChartDisplayType.UniqueValues ? UniqueValueFields : Fields;
        // Attributes starts with no value field, and other types take the first entry of their
        // list. For example, UniqueValues over [Name, Pop] gives Name, while an empty list gives
        // null and leaves CanOk false.
        ValueField = value == ChartDisplayType.Attributes || valueFields.Count == 0 ? null : valueFields[0];
        SuspendUpdatePreview = false;
        UpdateFields();
      }
    }

    public FieldViewModel ValueField
    {
      get { return _valueField; }
      set
      {
        if (SetProperty(ref _valueField, value) && IsInitialized)
          UpdateFields();
      }
    }

    public FieldViewModel LabelField
    {
      get { return _labelField; }
      set
      {
        if (!SetProperty(ref _labelField, value) || !IsInitialized)
          return;
        PreviewBarChartWidget.LabelField = value != null ? value.Name : null;
        UpdatePreview();
      }
    }

    public Statistic Statistic
    {
      get { return _statistic; }
      set
      {
        if (!SetProperty(ref _statistic, value) || !IsInitialized)
          return;
        PreviewBarChartWidget.Statistic = value;
        UpdatePreview();
      }
    }

    public override bool CanOk
    {
      get
      {
        if (!IsDataSourceValid || !Cutoff.IsValid)
          return false;
        // Attributes needs at least one checked field, and the other types need a value field.
        return DisplayType == ChartDisplayType.Attributes ? Fields.Any(f => f.IsSelected) : ValueField != null;
      }
    }

    private void UpdateFields()
    {
      // Attributes writes the checked names in list order, so Pop and Area checked give [Pop,
      // Area]. Other types write the value field's name, or an empty array when there is none.
      PreviewBarChartWidget.Fields = DisplayType == ChartDisplayType.Attributes
        ? Fields.Where(f => f.IsSelected).Select(f => f.Name).ToArray()
        : ValueField != null ? new[] { ValueField.Name } : new string[0];
      UpdatePreview();
      // CanOk reads the same checks and value field, so it is re-raised after every write.
      NotifyPropertyChanged(() => CanOk);
    }

    private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only IsSelected changes in Attributes mode rebuild the field list.
      if (IsInitialized && DisplayType == ChartDisplayType.Attributes && e.PropertyNameIs(() => ((FieldViewModel)sender).IsSelected))
        UpdateFields();
    }

    private void FeatureActionsUpdated(object sender, EventArgs e)
    {
      PreviewBarChartWidget.FeatureActions = FeatureActionList.GetIncludedFeatureActions();
    }

    private void FeatureActionCombo_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyNameIs(() => FeatureActionCombo.SelectedFeatureAction))
        PreviewBarChartWidget.ClickFeatureAction = FeatureActionCombo.SelectedFeatureAction.FeatureAction;
    }

    private void Cutoff_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (!e.PropertyNameIs(() => Cutoff.Value))
        return;
      PreviewBarChartWidget.Cutoff = Cutoff.Value;
      UpdatePreview();
      // CanOk also depends on Cutoff.IsValid, so a new cutoff re-raises it.
      NotifyPropertyChanged(() => CanOk);
    }

    /// <summary>
    /// Runs before IsInitialized, so the setters only take the values; the chosen fields are then
    /// written to the preview.
    /// </summary>
    protected override void OnInitializing()
    {
      DisplayType = PreviewBarChartWidget.DisplayType;
      Statistic = PreviewBarChartWidget.Statistic;
      Cutoff = new IntegerValidation(PreviewBarChartWidget.Cutoff, this);
      Cutoff.PropertyChanged += Cutoff_PropertyChanged;
      FeatureActionList = new FeatureActionListViewModel(PreviewBarChartWidget.FeatureActions);
      FeatureActionList.FeatureActionsUpdated += FeatureActionsUpdated;
      FeatureActionCombo = new FeatureActionComboViewModel(PreviewBarChartWidget.ClickFeatureAction);
      FeatureActionCombo.PropertyChanged += FeatureActionCombo_PropertyChanged;
      // A widget with no saved fields counts as having an empty list. The saved names are matched
      // against the field lists, so those lists must already hold the data source's fields.
      var saved = PreviewBarChartWidget.Fields ?? new string[0];
      if (DisplayType == ChartDisplayType.Attributes)
        foreach (var field in Fields.Where(f => saved.Contains(f.Name)))
          field.IsSelected = true;
      else
      {
        var valueFields = DisplayType == ChartDisplayType.UniqueValues ? UniqueValueFields : Fields;
        // Other types restore the first saved name, falling back to the list's first entry. Saved
        // [Pop] over [Area, Pop] gives Pop, while an empty saved list gives Area.
        ValueField = valueFields.FirstOrDefault(f => saved.Length > 0 && f.Name == saved[0]) ?? valueFields.FirstOrDefault();
      }
      LabelField = LabelFields.FirstOrDefault(f => f.Name == PreviewBarChartWidget.LabelField) ?? LabelFields.FirstOrDefault();
      UpdateFields();
    }

    protected override void OnDataSourceUpdated(DataSource previousDataSource)
    {
      PreviewBarChartWidget.DataSourceId = DataSource != null ? DataSource.Id : null;
      // Old field view models are detached before clearing, so checks on them can no longer reach
      // UpdateFields.
      foreach (var field in Fields)
        field.PropertyChanged -= Field_PropertyChanged;
      Fields.Clear();
      UniqueValueFields.Clear();
      LabelFields.Clear();
      // The entry built from nulls heads the label list and is the fallback label choice.
      LabelFields.Add(new FieldViewModel(null, null));
      if (IsDataSourceValid)
        foreach (var field in DataSource.Fields)
        {
          var fieldViewModel = new FieldViewModel(field, DataSource);
          // Only numeric fields with no coded value domain that are not the subtype field go into
          // Fields. Only these get the selection handler.
          if (field.IsNumeric() && !fieldViewModel.HasCodedValueDomain && !fieldViewModel.IsSubtypeField)
          {
            fieldViewModel.PropertyChanged += Field_PropertyChanged;
            Fields.Add(fieldViewModel);
          }
          // Numeric and string fields, coded or not, share the view model created above.
          if (field.IsNumeric() || field.Type == Field.FieldType.String)
          {
            UniqueValueFields.Add(fieldViewModel);
            LabelFields.Add(fieldViewModel);
          }
        }
      LabelField = LabelFields[0];
      var valueFields = DisplayType == ChartDisplayType.UniqueValues ? UniqueValueFields : Fields;
      ValueField = DisplayType == ChartDisplayType.Attributes ? null : valueFields.FirstOrDefault();
      if (IsInitialized)
        UpdateFields();
    }
  }
}
