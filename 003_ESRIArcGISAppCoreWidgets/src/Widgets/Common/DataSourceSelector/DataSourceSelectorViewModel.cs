/*
 * Builds and drives a tree picker of data sources. The constructor sorts the given sources into
 * root nodes: one per map, one per widget, plain leaves for query and feature-service sources, and
 * a single custom category. It then flattens every leaf into a private list that lookups and the
 * default selection search. A node's selection flows back into SelectedItem, which publishes the
 * chosen DataSource and hides the tree by clearing ShowTree. An optional delegate can veto a
 * choice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector
{
  /// <summary>
  /// View model for the <c>DataSourceSelectorView</c> user control.
  /// </summary>
  internal class DataSourceSelectorViewModel : ViewModel
  {
    /// <summary>
    /// Bound to whether the tree is shown; every assignment to SelectedItem clears it.
    /// </summary>
    private bool _showTree;
    /// <summary>
    /// Flat list of leaf nodes, filled once by AddChildlessNodes; SelectDataSource and the
    /// constructor search only this list, never the tree itself.
    /// </summary>
    private ObservableCollection<TreeViewItemViewModel> _dataSources = new ObservableCollection<TreeViewItemViewModel>();
    /// <summary>
    /// Root nodes bound by the view; FindDataSources inserts map nodes at index 0 and appends every
    /// other kind of root.
    /// </summary>
    private ObservableCollection<TreeViewItemViewModel> _hierarchicalDataSources = new ObservableCollection<TreeViewItemViewModel>();
    private DataSource _dataSource;
    private TreeViewItemViewModel _selectedItem;
    /// <summary>
    /// Optional veto; when null, every source may be selected.
    /// </summary>
    private Func<DataSource, bool> _canSelectDelegate;

    public DataSourceSelectorViewModel(IList<DataSource> dataSources, Func<DataSource, bool> canSelectDelegate = null)
    {
      _canSelectDelegate = canSelectDelegate;

      FindDataSources(dataSources);

      // The default selection is the first leaf found by walking the roots in order and descending
      // depth-first.
      if (DataSources != null && DataSources.Count > 0)
        SelectDataSource((DataSources[0] as DataSourceViewModel).DataSource.Id);
    }

    public ObservableCollection<TreeViewItemViewModel> HierarchicalDataSources { get { return _hierarchicalDataSources; } }

    private ObservableCollection<TreeViewItemViewModel> DataSources { get { return _dataSources; } }

    public TreeViewItemViewModel SelectedItem
    {
      get
      {
        return _selectedItem;
      }
      set
      {
        // A leaf publishes its data source, while any other node (map, layer, group, category) has
        // its expansion toggled instead, so clicking a branch opens or closes it without changing
        // DataSource.
        SetProperty(ref _selectedItem, value, "SelectedItem");

        var dataSource = _selectedItem as DataSourceViewModel;
        if (dataSource != null)
          DataSource = dataSource.DataSource;
        else if (SelectedItem != null)
          SelectedItem.IsExpanded = !SelectedItem.IsExpanded;

        // Runs for leaves and branches alike, so even a branch toggle hides the tree.
        ShowTree = false;
      }
    }

    public bool ShowTree 
    {
      get
      {
        return _showTree;
      }
      set
      {
        SetProperty(ref _showTree, value, "ShowTree");
      }
    }
    public DataSource DataSource
    {
      get { return _dataSource; }
      set
      {
        SetProperty(ref _dataSource, value, "DataSource");
      }
    }
    public bool SelectDataSource(string dataSourceId)
    {
      // A null or empty id selects nothing and returns false.
      if (String.IsNullOrEmpty(dataSourceId))
        return false;

      // Only leaves are searched; a source nested deep under a map is still found because
      // AddChildlessNodes flattened it into this list.
      foreach (var treeItem in DataSources)
      {
        var dataSourceItem = treeItem as DataSourceViewModel;
        if (dataSourceItem != null && dataSourceItem.DataSource.Id == dataSourceId)
        {
          // Clears the previous highlight first so only one node stays marked as selected.
          if (SelectedItem != null)
            SelectedItem.IsSelected = false;

          // Walks up through Parent to the root, expanding each ancestor so the chosen leaf
          // becomes visible.
          var parentItem = treeItem;
          while (parentItem.Parent != null)
          {
            parentItem = parentItem.Parent;
            parentItem.IsExpanded = true;
          }

          // Returns true at the first leaf whose id matches by ordinal string equality; if no leaf
          // matches, the method returns false.
          treeItem.IsSelected = true;
          return true;
        }
      }

      return false;
    }

    internal bool CanSelectDataSourcePrompt(DataSourceViewModel dataSource)
    {
      // A null delegate lets every source through; otherwise the delegate decides, based on the
      // node's underlying DataSource.
      return (_canSelectDelegate == null || _canSelectDelegate(dataSource.DataSource));
    }

    /// <summary>
    /// Classifies each source by its runtime type, tested in the order shown, and either attaches
    /// it to an existing root through UpdateMapChildren or UpdateWidgetChildren or creates a new
    /// root.
    /// </summary>
    private void FindDataSources(IList<DataSource> dataSources)
    {
      // Structure of tree is: 
      //    "Maps"
      //       Map1
      //          Map Service 1
      //            Layer 1
      //              Selection
      //              Filtered Layer
      //                 Selection
      //                 Sub-filtered Layer
      //            Layer 2
      //          Map Service 2
      //
      //    "Widgets"
      //       Widget1
      //         Buffer Graphics
      //
      //    "Custom"
      //       External data sources supplied by extensions
      //
      foreach (var dataSource in dataSources)
      {
        // Map-based sources first try an existing node for their map id; only if none exists is a
        // new map node created, and a source whose map widget cannot be found is left out of the
        // tree.
        if (dataSource is DynamicMapServiceDataSource)
        {
          var dynamicMapServiceDataSource = (DynamicMapServiceDataSource)dataSource;

          if (!UpdateMapChildren(dynamicMapServiceDataSource))
          {
            var mapWidget = FindMapWidget(dynamicMapServiceDataSource);
            if (mapWidget != null)
              HierarchicalDataSources.Insert(0, new MapViewModel(this, mapWidget, dynamicMapServiceDataSource));
          }
        }
        else if (dataSource is FeatureLayerDataSource)
        {
          var layerDataSource = ((FeatureLayerDataSource)dataSource);

          if (!UpdateMapChildren(layerDataSource))
          {
            var mapWidget = FindMapWidget(layerDataSource);
            if (mapWidget != null)
              HierarchicalDataSources.Insert(0, new MapViewModel(this, mapWidget, layerDataSource));
          }
        }
        else if (dataSource is FeatureSelectionDataSource)
        {
          var selectionDataSource = dataSource as FeatureSelectionDataSource;

          if (!UpdateMapChildren(selectionDataSource))
          {
            var mapWidget = FindMapWidget(selectionDataSource);
            if (mapWidget != null)
              HierarchicalDataSources.Insert(0, new MapViewModel(this, mapWidget, selectionDataSource));
          }
        }
        else if (dataSource is FilteredFeatureLayerDataSource)
        {
          var filteredDataSource = dataSource as FilteredFeatureLayerDataSource;

          if (!UpdateMapChildren(filteredDataSource))
          {
            var mapWidget = FindMapWidget(filteredDataSource);
            if (mapWidget != null)
              HierarchicalDataSources.Insert(0, new MapViewModel(this, mapWidget, filteredDataSource));
          }
        }
        else if (dataSource is WidgetDataSource)
        {
          var widgetDataSource = (WidgetDataSource)dataSource;

          // Sources whose Widget compares equal with == share one widget node; otherwise a new
          // widget node is appended.
          if (!UpdateWidgetChildren(widgetDataSource))
            HierarchicalDataSources.Add(new WidgetViewModel(this, widgetDataSource.Widget, dataSource));
        }
        else if (dataSource is QueryWidgetDataSource || dataSource is FeatureServiceDataSource)
        {
          // Query-widget and feature-service sources become top-level leaves with no parent and no
          // name prefix, so their SelectedName is just the source name.
          HierarchicalDataSources.Add(new DataSourceViewModel(this, null, dataSource, null));
        }
        else
        {
          // Any other type goes under the single custom category.
          AddCustomDataSource(dataSource);          
        }
      }

      // Runs after all roots are built, so the flat list reflects the finished tree.
      foreach (var item in HierarchicalDataSources)
        AddChildlessNodes(item, DataSources);
    }

    /// <summary>
    /// Returns true when a widget node for the same widget already existed and took the source;
    /// false tells the caller to create one.
    /// </summary>
    private bool UpdateWidgetChildren(WidgetDataSource widgetDataSource)
    {
      foreach (var hierarchicalDataSource in HierarchicalDataSources)
      {
        var widgetViewModel = hierarchicalDataSource as WidgetViewModel;
        if (widgetViewModel != null && widgetDataSource.Widget == widgetViewModel.Widget)
        {
          widgetViewModel.AddDataSource(widgetDataSource);
          return true;
        }
      }

      return false;
    }

    private void AddCustomDataSource(DataSource dataSource)
    {
      // Reuses the one custom category when present; otherwise creates it around this first
      // source.
      var dataSourceCategory = HierarchicalDataSources.OfType<CustomDataSourceViewModel>().FirstOrDefault();
      if (dataSourceCategory != null)
      {
        dataSourceCategory.AddDataSourceChild(dataSource);
        return;
      }

      HierarchicalDataSources.Add(new CustomDataSourceViewModel(this, dataSource));
    }

    /// <summary>
    /// Selection and filtered sources take the map id from their parent, which must be a
    /// FeatureLayerDataSource or the cast throws. Other types give null.
    /// </summary>
    private MapWidgetViewModel FindMapWidget(DataSource dataSource)
    {
      string mapId;
      if (dataSource is FeatureLayerDataSource)
        mapId = ((FeatureLayerDataSource)dataSource).MapId;
      else if (dataSource is FeatureSelectionDataSource)
        mapId = ((FeatureLayerDataSource)dataSource.ParentDataSource).MapId;
      else if (dataSource is FilteredFeatureLayerDataSource)
        mapId = ((FeatureLayerDataSource)dataSource.ParentDataSource).MapId;
      else
        return null;

      // The id is resolved through OperationViewModel.Instance; a widget that is missing or is not
      // a map widget yields null.
      return (OperationViewModel.Instance.FindWidget(mapId) as MapWidgetViewModel);
    }

    /// <summary>
    /// Derives the map id the same way as FindMapWidget, with DynamicMapServiceDataSource also
    /// reading its own MapId. Returns true only when a map node with that id already exists and has
    /// taken the source.
    /// </summary>
    private bool UpdateMapChildren(DataSource dataSource)
    {
      string mapId;
      if (dataSource is DynamicMapServiceDataSource)
        mapId = ((DynamicMapServiceDataSource)dataSource).MapId;
      else if (dataSource is FeatureLayerDataSource)
        mapId = ((FeatureLayerDataSource)dataSource).MapId;
      else if (dataSource is FeatureSelectionDataSource)
        mapId = ((FeatureLayerDataSource)dataSource.ParentDataSource).MapId;
      else if (dataSource is FilteredFeatureLayerDataSource)
        mapId = ((FeatureLayerDataSource)dataSource.ParentDataSource).MapId;
      else
        return false;

      foreach (var hierarchicalDataSource in HierarchicalDataSources)
      {
        var mapViewModel = hierarchicalDataSource as MapViewModel;
        // Map ids are compared with ordinal string equality.
        if (mapViewModel != null && mapViewModel.MapId == mapId)
        {
          mapViewModel.AddLayerChild(dataSource);
          return true;
        }
      }

      return false;
    }

    private void AddChildlessNodes(TreeViewItemViewModel dataSource, ObservableCollection<TreeViewItemViewModel> dataSources)
    {
      // A node with a null or empty Children collection counts as a leaf and is added. Branches
      // are never added themselves, only their descendants, so the list ends up in depth-first
      // order.
      if (dataSource.Children == null || dataSource.Children.Count == 0)
      {
        dataSources.Add(dataSource);
        return;
      }

      // Recursively call to make sure all nodes have no children are added.
      foreach (var child in dataSource.Children)
        AddChildlessNodes(child, DataSources);
    }
  }
}
