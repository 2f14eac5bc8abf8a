using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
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
    private IList<Graphic> _features = new List<Graphic>();
    private Query _query;

    public ListWidgetViewModel(ListWidget widget)
    {
      Widget = widget;
    }

    private ListWidget ListWidget
    {
      get { return (ListWidget)Widget; }
    }

    public IList<Graphic> Features
    {
      get { return _features; }
      private set { SetProperty(ref _features, value, "Features"); }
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

      var preview = dialog.PreviewListWidget;
      ListWidget.DataSourceId = preview.DataSourceId;
      ListWidget.MapSelectionDataSourceId = preview.MapSelectionDataSourceId;
      ListWidget.AutoShowMapSelection = preview.AutoShowMapSelection;
      ListWidget.MaxCount = preview.MaxCount;
      ListWidget.SortField = preview.SortField;
      ListWidget.SortOrder = preview.SortOrder;
      ListWidget.ItemTitle = preview.ItemTitle;
      ListWidget.ItemDescriptionType = preview.ItemDescriptionType;
      ListWidget.ItemDescriptionField = preview.ItemDescriptionField;
      ListWidget.ItemDescription = preview.ItemDescription;
      ListWidget.FeatureActions = preview.FeatureActions;
      ListWidget.DoubleClickFeatureAction = preview.DoubleClickFeatureAction;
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
      base.DataSourceUpdated(dataSource);

      var result = await dataSource.ExecuteQuery(query);
      if (result.Canceled || query != _query)
        return;
      _query = null;
      var features = result.Features ?? new List<Graphic>();
      Features = (ListWidget.MaxCount > 0 ? features.Take(ListWidget.MaxCount) : features).ToList();
    }

    public override void DataSourceRemoved(DataSource dataSource)
    {
      ListWidget.DataSourceId = null;
      Features = new List<Graphic>();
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
}
