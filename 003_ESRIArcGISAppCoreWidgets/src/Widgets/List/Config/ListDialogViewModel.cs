/*
 * Backs the configuration dialog of a list widget by editing a preview clone of the widget rather
 * than the widget passed in. The constructor composes feature-action plug-ins through MEF and then
 * hands a data source selector and the clone to the base class's Initialize. OnInitializing builds
 * the feature-action and double-click lists and fills gaps between the dialog's properties and the
 * preview widget. OnDataSourceUpdated rebuilds the field list and picks sort and description
 * fields, a title and map selection support for the new source. Once IsInitialized is true, the
 * property setters write each change to the preview widget and most of them refresh the preview.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Toolkit.DataSources;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.List.Config
{
  internal class ListDialogViewModel : SingleDataSourceDialogViewModel
  {
    private FieldViewModel[] _fields;
    private FieldViewModel _sortField;
    private string _itemTitle;
    private ListItemDescriptionType _itemDescriptionType;
    private FieldViewModel _itemDescriptionField;
    private FeatureActionListItemViewModel _selectedDoubleClickFeatureAction;
    private SortOrder _sortOrder;
    private bool _isSelectionSupportedForDataSource;

    /// <summary>
    /// Filled by ComposeParts in the constructor; NonShared gives this dialog its own action
    /// instances, and the null checks in OnInitializing cover an import that was never set.
    /// </summary>
    [ImportMany("ESRI.ArcGIS.OperationsDashboard.FeatureAction", RequiredCreationPolicy = CreationPolicy.NonShared, AllowRecomposition = true)]
    private List<Lazy<object, IFeatureActionMetadata>> FeatureActions { get; set; }

    public ListDialogViewModel(IList<DataSource> dataSources, ListWidget widget)
    {
      // Composition runs before Initialize, so the imported FeatureActions are already set for
      // anything Initialize triggers.
      AttributedModelServices.ComposeParts(AddInHelper.CompositionContainer, this);
      DoubleClickFeatureActions = new ObservableCollection<FeatureActionListItemViewModel>();
      // The dialog edits a clone, so the widget passed in is untouched by anything done here.
      var widgetClone = new ListWidgetViewModel(widget.Clone()) { IsPreview = true };
      var selector = new DataSourceSelectorViewModel(dataSources, null);
      Initialize(selector, widget.DataSourceId, widgetClone);
    }

    protected override void OnInitializing()
    {
      FeatureActionList = new FeatureActionListViewModel(PreviewListWidget.FeatureActions);

      // A copy is filtered so the matched double-click action can be dropped without changing the
      // imported list.
      var featureActionsClone = new List<Lazy<object, IFeatureActionMetadata>>();
      if (FeatureActions != null)
      {
        featureActionsClone.AddRange(FeatureActions);
      }

      FeatureActionList.FeatureActionsUpdated += FeatureActionList_FeatureActionsUpdated;

      if (PreviewListWidget.DoubleClickFeatureAction != null && FeatureActions != null)
      {
        foreach (var item in FeatureActions)
        {
          // A CustomAction is unwrapped to its adapter's action so that the type test below sees
          // the underlying action; the variable holds an instance, not a Type.
          var doubleClickFeatureActionType = (PreviewListWidget.DoubleClickFeatureAction is CustomAction) ? ((CustomAction)PreviewListWidget.DoubleClickFeatureAction).Adapter.Action : PreviewListWidget.DoubleClickFeatureAction;
          // Plug-ins are matched by runtime type and the first match wins; the widget's own
          // configured instance goes into the list, not the plug-in's fresh one, so its settings
          // are kept.
          if (item.Value.GetType() == doubleClickFeatureActionType.GetType())
          {
            var listItem = new FeatureActionListItemViewModel(null, doubleClickFeatureActionType, item.Metadata);
            DoubleClickFeatureActions.Add(listItem);
            SelectedDoubleClickFeatureAction = listItem;
            featureActionsClone.Remove(item);
            break;
          }
        }
      }

      // Every action left over follows the matched one in the list.
      foreach (var item in featureActionsClone)
      {
        DoubleClickFeatureActions.Add(new FeatureActionListItemViewModel(null, item));
      }

      // The empty entry always comes last and is the selection whenever no plug-in matched the
      // widget's double-click action.
      var noneItem = new FeatureActionListItemViewModel(null, null);
      DoubleClickFeatureActions.Add(noneItem);
      if (SelectedDoubleClickFeatureAction == null)
      {
        SelectedDoubleClickFeatureAction = noneItem;
      }

      // Zero is rejected as a maximum item count.
      MaxCount = new IntegerValidation(PreviewListWidget.MaxCount, this, null) { AllowZero = false };
      MaxCount.PropertyChanged += MaxCount_PropertyChanged;

      SortOrder = PreviewListWidget.SortOrder;

      // With no valid data source, the field, title and feature-action syncing below is skipped.
      if (!IsDataSourceValid)
        return;

      ItemDescriptionType = PreviewListWidget.ItemDescriptionType;

      // These blocks copy the dialog's values into the preview widget only where the widget has
      // none of its own.
      if (PreviewListWidget.ItemTitle == null && !string.IsNullOrEmpty(ItemTitle))
      {
        PreviewListWidget.ItemTitle = ItemTitle;
      }

      if (PreviewListWidget.DoubleClickFeatureAction == null && SelectedDoubleClickFeatureAction != null)
      {
        PreviewListWidget.DoubleClickFeatureAction = SelectedDoubleClickFeatureAction.FeatureAction;
      }

      if (PreviewListWidget.FeatureActions == null)
      {
        PreviewListWidget.FeatureActions = FeatureActionList.GetIncludedFeatureActions();
      }

      if (Fields != null && Fields.Length > 0)
      {
        // A stored field name wins; if it is absent from Fields, FirstOrDefault gives null, and a
        // null SortField makes CanOk false.
        if (!string.IsNullOrEmpty(PreviewListWidget.SortField))
        {
          SortField = Fields.FirstOrDefault(field => field.Name == PreviewListWidget.SortField);
        }
        else
        {
          PreviewListWidget.SortField = SortField != null ? SortField.Name : null;
        }

        if (!string.IsNullOrEmpty(PreviewListWidget.ItemDescriptionField))
        {
          ItemDescriptionField = Fields.FirstOrDefault(field => field.Name == PreviewListWidget.ItemDescriptionField);
        }
        else
        {
          PreviewListWidget.ItemDescriptionField = ItemDescriptionField != null ? ItemDescriptionField.Name : null;
        }
      }

      // An existing title on the widget overrides the dialog's generated one, otherwise the
      // dialog's title is written to the widget.
      if (PreviewListWidget.ItemTitle != null)
      {
        ItemTitle = PreviewListWidget.ItemTitle;
      }
      else
      {
        PreviewListWidget.ItemTitle = ItemTitle;
      }
    }

    private void FeatureActionList_FeatureActionsUpdated(object sender, System.EventArgs e)
    {
      // The event can arrive while no preview is set, and PreviewListWidget would then dereference
      // null.
      if (Preview == null)
        return;

      PreviewListWidget.FeatureActions = FeatureActionList.GetIncludedFeatureActions();
    }

    public ListWidget PreviewListWidget
    {
      get { return Preview.Widget as ListWidget; }
    }

    public FeatureActionListViewModel FeatureActionList
    {
      get;
      private set;
    }

    public override bool CanOk
    {
      // Saving needs a valid source, a chosen sort field and a valid maximum count; MaxCount
      // changes re-raise this.
      get { return IsDataSourceValid && SortField != null && MaxCount.IsValid; }
    }

    protected override void OnDataSourceUpdated(DataSource previousDataSource)
    {
      PreviewListWidget.DataSourceId = DataSource != null ? DataSource.Id : null;

      var isSameDataSource = DataSource.IsFromSameParent(previousDataSource);

      // An invalid source empties the field choices and the title so that no stale field names
      // remain.
      if (!IsDataSourceValid)
      {
        Fields = new FieldViewModel[0];
        SortField = null;
        ItemDescriptionField = null;
        ItemTitle = string.Empty;
        return;
      }

      var fields = new List<FieldViewModel>();
      string displayFieldName = null;
      foreach (Field field in DataSource.Fields)
      {
        // Only numeric, string, date and object ID fields are offered; other types are skipped
        // entirely.
        if (field.IsNumeric() || field.Type == Field.FieldType.String || field.Type == Field.FieldType.Date || field.Type == Field.FieldType.OID)
        {
          var fieldViewModel = new FieldViewModel(field, DataSource);
          fields.Add(fieldViewModel);
          // Records the data source's display field if it is among the offered fields, for the
          // default title below.
          if (string.IsNullOrEmpty(displayFieldName) && field.Name == DataSource.DisplayField)
          {
            displayFieldName = field.Name;
          }
        }
      }

      FieldViewModel specifiedSortField = null;
      FieldViewModel specifiedItemDescriptionField = null;
      // A sort field is carried over only when one was chosen for the previous source and it
      // shares a parent.
      if ((fields.Count > 0) && isSameDataSource)
      {
        if (SortField != null)
        {
          specifiedSortField = fields.FirstOrDefault(f => f.Name == SortField.Name);
        }
        if (ItemDescriptionField != null)
        {
          specifiedItemDescriptionField = fields.FirstOrDefault(f => f.Name == ItemDescriptionField.Name);
        }
      }

      Fields = fields.ToArray();
      if (fields.Count == 0)
        return;

      // Without a carried-over match the first offered field is used; e.g. fields [OBJECTID, NAME]
      // with no match give OBJECTID for both.
      SortField = specifiedSortField != null ? specifiedSortField : fields[0];
      ItemDescriptionField = specifiedItemDescriptionField != null ? specifiedItemDescriptionField : fields[0];

      // Unless the description type is Custom, the preview's description is kept only when the
      // description field carried over, and is cleared otherwise.
      if (PreviewListWidget.ItemDescriptionType != ListItemDescriptionType.Custom)
      {
        PreviewListWidget.ItemDescription = specifiedItemDescriptionField != null ? PreviewListWidget.ItemDescription : null;
      }

      if (!isSameDataSource)
      {
        // A new parent source resets the title to a field placeholder, e.g. display field NAME
        // gives "{NAME}"; without one, the first offered field's name is used.
        ItemTitle = displayFieldName != null ? "{" + displayFieldName + "}" : "{" + fields[0].Name + "}";
      }

      var fsds = DataSource as FeatureLayerDataSource;
      var filteredDs = DataSource as FilteredFeatureLayerDataSource;
      // Only feature layer sources can be tied to a map selection source, found by matching the
      // feature layer of the map's provided selection sources.
      if (fsds != null || filteredDs != null)
      {
        var mapWidgetViewModel = MapWidgetViewModel.Find(DataSource);
        var selectionDS = mapWidgetViewModel.ProvidedSelectionDataSources.FirstOrDefault(selectionDataSource => selectionDataSource.FeatureLayer == DataSource.FeatureLayer);

        IsSelectionSupportedForDataSource = (selectionDS != null);
        if (selectionDS != null)
          PreviewListWidget.MapSelectionDataSourceId = selectionDS.Id;
      }
      else
      {
        IsSelectionSupportedForDataSource = false;
      }

      // IsFeatureSelectionDataSource is computed from DataSource, so it has no setter to raise the
      // change itself.
      NotifyPropertyChanged(() => IsFeatureSelectionDataSource);
    }

    public FieldViewModel[] Fields
    {
      get { return _fields; }
      private set { SetProperty(ref _fields, value, "Fields"); }
    }

    /// <summary>
    /// Each setter below has the same shape: an unchanged value stops at SetProperty, and before
    /// initialization only the backing field is stored, so the preview widget is not touched.
    /// </summary>
    public FieldViewModel SortField
    {
      get { return _sortField; }
      set
      {
        if (!SetProperty(ref _sortField, value, "SortField"))
          return;

        if (!IsInitialized)
          return;

        PreviewListWidget.SortField = _sortField != null ? _sortField.Name : null;
        UpdatePreview();
      }
    }

    public string ItemTitle
    {
      get { return _itemTitle; }
      set
      {
        if (!SetProperty(ref _itemTitle, value, "ItemTitle"))
          return;

        if (!IsInitialized)
          return;

        PreviewListWidget.ItemTitle = _itemTitle;
        UpdatePreview();
      }
    }

    public SortOrder SortOrder
    {
      get { return _sortOrder; }
      set
      {
        if (!SetProperty(ref _sortOrder, value, "SortOrder"))
          return;

        if (!IsInitialized)
          return;

        PreviewListWidget.SortOrder = _sortOrder;
        UpdatePreview();
      }
    }

    public ListItemDescriptionType ItemDescriptionType
    {
      get { return _itemDescriptionType; }
      set
      {
        if (!SetProperty(ref _itemDescriptionType, value, "ItemDescriptionType"))
          return;

        if (!IsInitialized)
          return;

        PreviewListWidget.ItemDescriptionType = _itemDescriptionType;
        UpdatePreview();
      }
    }

    public FieldViewModel ItemDescriptionField
    {
      get { return _itemDescriptionField; }
      set
      {
        if (!SetProperty(ref _itemDescriptionField, value, "ItemDescriptionField"))
          return;

        if (!IsInitialized)
          return;

        PreviewListWidget.ItemDescriptionField = _itemDescriptionField != null ? _itemDescriptionField.Name : null;
        UpdatePreview();
      }
    }

    /// <summary>
    /// Each get builds a new array of the choices offered in the dialog.
    /// </summary>
    public SortOrder[] SortOrders
    {
      get { return new[] { SortOrder.Ascending, SortOrder.Descending }; }
    }

    public ListIconType[] IconTypes
    {
      get { return new[] { ListIconType.None, ListIconType.Symbol, ListIconType.Url }; }
    }

    public ListItemDescriptionType[] ItemDescriptionTypes
    {
      get { return new[] { ListItemDescriptionType.None, ListItemDescriptionType.SingleField, ListItemDescriptionType.Custom }; }
    }

    public ListSelectionMode[] SelectionModes
    {
      get { return new[] { ListSelectionMode.Single, ListSelectionMode.Multiple }; }
    }

    public ObservableCollection<FeatureActionListItemViewModel> DoubleClickFeatureActions { get; private set; }

    /// <summary>
    /// Unlike the other setters, this one does not refresh the preview; it only re-raises whether
    /// the chosen action can be configured.
    /// </summary>
    public FeatureActionListItemViewModel SelectedDoubleClickFeatureAction
    {
      get { return _selectedDoubleClickFeatureAction; }
      set
      {
        if (!SetProperty(ref _selectedDoubleClickFeatureAction, value, "SelectedDoubleClickFeatureAction"))
          return;

        if (!IsInitialized)
          return;

        PreviewListWidget.DoubleClickFeatureAction = _selectedDoubleClickFeatureAction != null ? _selectedDoubleClickFeatureAction.FeatureAction : null;
        NotifyPropertyChanged(() => CanConfigureDoubleClickFeatureAction);
      }
    }

    public bool CanConfigureDoubleClickFeatureAction
    {
      // OnInitializing always sets a selection, at least the empty entry, so this has an item to
      // read after initialization.
      get { return SelectedDoubleClickFeatureAction.CanConfigure; }
    }

    public void ConfigureDoubleClickFeatureAction()
    {
      SelectedDoubleClickFeatureAction.Configure();
    }

    public void ShowHelp()
    {
      // The page path is appended to the helpUrl app setting, which therefore has to end where
      // this path can follow, and the result is opened through the shell.
      var url = (System.Configuration.ConfigurationManager.AppSettings["helpUrl"] + "windows-desktop/author/list-widget.htm");
      Process.Start(new ProcessStartInfo(url));
    }

    public IntegerValidation MaxCount
    {
      get;
      private set;
    }

    private void MaxCount_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Only changes to the validated Value reach the preview; other property notifications from
      // the validator are ignored.
      if (!e.PropertyNameIs(() => MaxCount.Value))
        return;

      PreviewListWidget.MaxCount = MaxCount.Value;
      UpdatePreview();
      NotifyPropertyChanged(() => CanOk);
    }

    public bool IsSelectionSupportedForDataSource
    {
      get { return _isSelectionSupportedForDataSource; }
      set
      {
        // The result of SetProperty is not checked, so setting false always clears the preview's
        // map selection settings, even when the value is unchanged.
        SetProperty(ref _isSelectionSupportedForDataSource, value, "IsSelectionSupportedForDataSource");
        if (!_isSelectionSupportedForDataSource)
        {
          PreviewListWidget.AutoShowMapSelection = false;
          PreviewListWidget.MapSelectionDataSourceId = null;
        }
      }
    }

    public bool IsFeatureSelectionDataSource
    {
      // True only for a FeatureSelectionDataSource, not for the feature layer sources that
      // OnDataSourceUpdated checks for selection support.
      get { return (DataSource is FeatureSelectionDataSource); }
    }
  }
}
