using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.List.Config;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.List
{
  using Query = ESRI.ArcGIS.AppCore.Widgets.Query;

  /// <summary>
  /// Shows the features of one data source, ordered by the sort field and cut to the maximum count.
  /// </summary>
  internal class ListWidgetViewModel : WidgetViewModel
  {
    private IList<ListItemViewModel> _items = new List<ListItemViewModel>();
    private Query _query;
    private DataSource _dataSource;

    public ListWidgetViewModel(ListWidget widget)
    {
      Widget = widget;
    }

    private ListWidget ListWidget
    {
      get { return (ListWidget)Widget; }
    }

    public IList<ListItemViewModel> Items
    {
      get { return _items; }
      private set { SetProperty(ref _items, value, "Items"); }
    }

    public override bool CanConfigure
    {
      get { return true; }
    }

    public override bool Configure(ViewModel owner, IList<DataSource> dataSources)
    {
      var dialog = new ListDialogViewModel(dataSources, ListWidget);
      if (DialogManager.ShowDialog(dialog, owner) != true)
        return false;

      dialog.PreviewListWidget.CopyTo(ListWidget);
      return true;
    }

    public override bool IsDataSourceConsumer
    {
      get { return true; }
    }

    public override string[] DataSourceIds
    {
      get { return !string.IsNullOrEmpty(ListWidget.DataSourceId) ? new[] { ListWidget.DataSourceId } : base.DataSourceIds; }
    }

    public override async void DataSourceUpdated(DataSource dataSource)
    {
      if (_query != null)
        _query.Cancel();
      var query = _query = new Query { SortField = ListWidget.SortField, SortOrder = ListWidget.SortOrder, ReturnGeometry = true };
      IsInitialized = true;
      _dataSource = dataSource;
      base.DataSourceUpdated(dataSource);

      var result = await dataSource.ExecuteQuery(query);
      if (result.Canceled || query != _query)
        return;
      _query = null;
      var features = result.Features ?? new List<Graphic>();
      Items = (ListWidget.MaxCount > 0 ? features.Take(ListWidget.MaxCount) : features)
        .Select(f => new ListItemViewModel(f, FillIn(ListWidget.ItemTitle, f), GetDescription(f))).ToList();
    }

    private string GetDescription(Graphic feature)
    {
      switch (ListWidget.ItemDescriptionType)
      {
        case ListItemDescriptionType.SingleField:
          object value;
          return ListWidget.ItemDescriptionField != null && feature.Attributes.TryGetValue(ListWidget.ItemDescriptionField, out value) && value != null ? value.ToString() : null;
        case ListItemDescriptionType.Custom:
          return FillIn(ListWidget.ItemDescription, feature);
        default:
          return null;
      }
    }

    // "{NAME}" placeholders take the feature's attribute values, e.g. "{NAME} ({POP})" gives "Oslo (700000)".
    internal static string FillIn(string text, Graphic feature)
    {
      if (string.IsNullOrEmpty(text))
        return text;
      foreach (var attribute in feature.Attributes)
        text = text.Replace("{" + attribute.Key + "}", attribute.Value != null ? attribute.Value.ToString() : string.Empty);
      return text;
    }

    /// <summary>
    /// The actions an item's menu offers; the double-clicked item runs the double-click action.
    /// </summary>
    public List<FeatureActionViewModel> FeatureActions
    {
      get { return Util.FindFeatureActions(ListWidget.FeatureActions); }
    }

    public override object[] Extensions
    {
      get { return Util.GetExtensions(ListWidget.FeatureActions, ListWidget.DoubleClickFeatureAction); }
    }

    public void ExecuteDoubleClickAction(ListItemViewModel item)
    {
      if (ListWidget.DoubleClickFeatureAction != null)
        ExecuteAction(FeatureActionViewModel.Create(ListWidget.DoubleClickFeatureAction), item);
    }

    public void ExecuteAction(FeatureActionViewModel featureAction, ListItemViewModel item)
    {
      var features = new[] { item.Feature };
      // Actions never run from the configuration dialog's preview.
      if (!IsPreview && featureAction != null && _dataSource != null && featureAction.CanExecute(_dataSource, features))
        featureAction.Execute(_dataSource, features);
    }

    public override void DataSourceRemoved(DataSource dataSource)
    {
      _dataSource = null;
      ListWidget.DataSourceId = null;
      Items = new List<ListItemViewModel>();
      base.DataSourceRemoved(dataSource);
    }

    public override void Deactivate()
    {
      base.Deactivate();
      if (_query != null)
        _query.Cancel();
      _query = null;
    }
  }

  internal class ListItemViewModel
  {
    public ListItemViewModel(Graphic feature, string title, string description)
    {
      Feature = feature;
      Title = title;
      Description = description;
    }

    public Graphic Feature { get; private set; }

    public string Title { get; private set; }

    public string Description { get; private set; }
  }
}
