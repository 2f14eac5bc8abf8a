/*
 * Represents one map widget as an expanded root node and arranges that map's data sources beneath
 * it. Each public constructor records the map id and adds the first source; selection and filtered
 * sources borrow the id from their parent feature layer. Later sources arrive through
 * AddLayerChild, called from the selector. Dynamic map service sources are nested under a service
 * node and an optional chain of group nodes. Selections and filtered layers are inserted next to
 * the layer they derive from.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using System.Linq;
using System.Collections.Generic;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector
{
  /// <summary>
  /// A view model representing a map node in the tree.
  /// </summary>
  internal class MapViewModel : TreeViewItemViewModel
  {
    private DataSourceSelectorViewModel _dataSourceSelector;

    /// <summary>
    /// Default constructor to populate fields that are not dependent on the type of the data source.
    /// </summary>
    /// <param name="dataSourceSelector">Instance of the <c>DataSourceSelector</c></param>
    /// <param name="mapWidget">The <c>MapWidget</c> that holds the data source</param>
    private MapViewModel(DataSourceSelectorViewModel dataSourceSelector, MapWidgetViewModel mapWidget) : base(null, false)
    {
      _dataSourceSelector = dataSourceSelector;
      MapWidget = mapWidget;
      IsExpanded = true;
    }

    public MapViewModel(DataSourceSelectorViewModel dataSourceSelector, MapWidgetViewModel mapWidget, FeatureLayerDataSource dataSource) : this(dataSourceSelector, mapWidget)
    {
      MapId = dataSource.MapId;
      AddLayerChild(dataSource);
    }

    public MapViewModel(DataSourceSelectorViewModel dataSourceSelector, MapWidgetViewModel mapWidget, FeatureSelectionDataSource dataSource) : this(dataSourceSelector, mapWidget)
    {
      // The cast throws unless the parent source is a FeatureLayerDataSource.
      MapId = ((FeatureLayerDataSource)dataSource.ParentDataSource).MapId;
      AddLayerChild(dataSource);
    }

    public MapViewModel(DataSourceSelectorViewModel dataSourceSelector, MapWidgetViewModel mapWidget, FilteredFeatureLayerDataSource dataSource) : this(dataSourceSelector, mapWidget)
    {
      MapId = ((FeatureLayerDataSource)dataSource.ParentDataSource).MapId;
      AddLayerChild(dataSource);
    }

    public MapViewModel(DataSourceSelectorViewModel dataSourceSelector, MapWidgetViewModel mapWidget, DynamicMapServiceDataSource dataSource) : this(dataSourceSelector, mapWidget)
    {
      MapId = dataSource.MapId;
      AddLayerChild(dataSource);
    }

    /// <summary>
    /// The selector matches this id to route later sources of the same map to this node.
    /// </summary>
    public string MapId { get; private set; }

    public MapWidgetViewModel MapWidget { get; private set; }

    public string Name { get { return MapWidget.Caption; } }

    public ImageSource Image
    {
      get { return new BitmapImage(new System.Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/Map16.png", System.UriKind.Relative)); }
    }

    /// <summary>
    /// Inserts the layer in the correct place based on category and order.
    /// </summary>
    internal void AddLayerChild(DataSource dataSource)
    {
      // Without a service name the source becomes a direct child. Otherwise it goes under its
      // service node and, when Groups is non-empty, under the deepest group node.
      if (dataSource is DynamicMapServiceDataSource)
      {
        var dynamicDataSource = dataSource as DynamicMapServiceDataSource;

        var serviceGroupNode = GetServiceGroup(dynamicDataSource);
        if (serviceGroupNode == null)
        {
          Children.Add(new DataSourceViewModel(_dataSourceSelector, this, dataSource, Name));
          return;
        }
        var parentGroup = GetParentGroup(serviceGroupNode, dynamicDataSource);

        if (parentGroup != null)
        {
          // The prefix combines map, service and the group's display name, e.g. "Map1 - Service -
          // Group", before the source's own name.
          parentGroup.Children.Add(new DataSourceViewModel(_dataSourceSelector, this, dataSource,
            string.Format("{0} - {1} - {2}", Name, serviceGroupNode.Name, parentGroup.GetDisplayName())));
        }
        else
        {
          serviceGroupNode.Children.Add(new DataSourceViewModel(_dataSourceSelector, this, dataSource,
            string.Format("{0} - {1}", Name, serviceGroupNode.Name)));
        }
      }
      else
      {
        // Built once, then placed by type; a source matching none of the three branches below is
        // not added.
        var dataSourceViewModel = new DataSourceViewModel(_dataSourceSelector, this, dataSource, Name);

        if (dataSource is FeatureLayerDataSource)
        {
          var dataSourceLayerIndex = GetDataSourceLayerIndex(dataSource as FeatureLayerDataSource, MapWidget);

          for (int i = 0; i < Children.Count; i++)
          {
            var treeNode = Children[i] as DataSourceViewModel;
            if (treeNode != null && treeNode.DataSource is FeatureLayerDataSource)
            {
              var treeLayerIndex = GetDataSourceLayerIndex(treeNode.DataSource as FeatureLayerDataSource, MapWidget);

              if (dataSourceLayerIndex < treeLayerIndex)
              {
                Children.Insert(i, dataSourceViewModel);
                return;
              }
            }
          }

          Children.Add(dataSourceViewModel);
        }
        else if (dataSource is FeatureSelectionDataSource)
        {
          var selection = dataSource as FeatureSelectionDataSource;
          for (int i = 0; i < Children.Count; i++)
          {
            var dsNode = Children[i] as DataSourceViewModel;
            // A selection goes right after the node whose source id equals its parent id: with
            // children [Roads, Parcels], a selection of Parcels lands at index 2. With no match it
            // is appended.
            if (dsNode != null && dsNode.DataSource.Id == selection.ParentDataSourceId)
            {
              Children.Insert(i + 1, dataSourceViewModel);
              return;
            }
          }

          Children.Add(dataSourceViewModel);
        }
        else if (dataSource is FilteredFeatureLayerDataSource)
        {
          var layer = dataSource as FilteredFeatureLayerDataSource;

          for (int i = 0; i < Children.Count; i++)
          {
            // Finds the first node that is the parent or shares that parent, then skips the whole
            // run of such nodes. The filtered layer thus lands after the parent's existing
            // selections and filters: [Parcels, Sel(Parcels), Roads] puts it at index 2.
            if (IsParentOrSibling(Children[i], layer))
            {
              int insertIndex = i + 1;
              for (; insertIndex < Children.Count && IsParentOrSibling(Children[insertIndex], layer); insertIndex++) ;
              
              Children.Insert(insertIndex, dataSourceViewModel);
              
              return;
            }
          }

          Children.Add(dataSourceViewModel);
        }
      }
    }

    private ServiceDataViewModel GetServiceGroup(DynamicMapServiceDataSource dynamicDataSource)
    {
      // Service names match existing service nodes case-insensitively; a missing one is created
      // expanded and appended, so repeated calls with the same name reuse one node.
      if (!string.IsNullOrEmpty(dynamicDataSource.ServiceName))
      {
        for (int i = 0; i < Children.Count; i++)
        {
          var service = Children[i] as ServiceDataViewModel;
          if (service != null && string.Compare(service.Name, dynamicDataSource.ServiceName, true) == 0)
          {
            return service;
          }
        }

        var serviceGroup = new ServiceDataViewModel(dynamicDataSource.ServiceName) { IsExpanded = true };
        Children.Add(serviceGroup);
        return serviceGroup;
      }

      return null;
    }

    private GroupDataLayerViewModel GetParentGroup(ServiceDataViewModel service, DynamicMapServiceDataSource dynamicDataSource)
    {
      // A null Groups gives null, and so does an empty list, since the loop then never assigns
      // lastGroup.
      if (dynamicDataSource.Groups == null)
        return null;

      GroupDataLayerViewModel lastGroup = null;
      // Each name descends one level: Groups ["A", "B"] finds or creates A under the service node,
      // then B under A, and returns B.
      foreach (var groupName in dynamicDataSource.Groups)
      {
        lastGroup = CreateGroup(
          lastGroup != null ? (TreeViewItemViewModel)lastGroup : (TreeViewItemViewModel)service,
          lastGroup == null ? service.Children : lastGroup.Children,
          groupName);
      }

      return lastGroup;
    }

    private GroupDataLayerViewModel CreateGroup(
      TreeViewItemViewModel parent, IList<TreeViewItemViewModel> layers, string groupName)
    {
      // Reuses a sibling group whose name matches case-insensitively; otherwise a new expanded
      // group is appended to the parent's Children.
      var group = layers.OfType<GroupDataLayerViewModel>().FirstOrDefault(
        groupLayer => string.Compare(groupLayer.Name, groupName, true) == 0);

      if (group != null)
        return group;

      group = new GroupDataLayerViewModel(parent, groupName)
      {
        IsExpanded = true
      };

      parent.Children.Add(group);

      return group;
    }

    /// <summary>
    /// True when the item's source is the filtered layer's parent, or is a selection or filtered
    /// layer with the same parent id.
    /// </summary>
    private bool IsParentOrSibling(TreeViewItemViewModel item, FilteredFeatureLayerDataSource filteredDataSource)
    {
      var layerItem = item as DataSourceViewModel;
      if (layerItem == null)
        return false;

      if (layerItem.DataSource.Id == filteredDataSource.ParentDataSourceId
         || (layerItem.DataSource is FeatureSelectionDataSource
              && ((FeatureSelectionDataSource)layerItem.DataSource).ParentDataSourceId == filteredDataSource.ParentDataSourceId)
         || (layerItem.DataSource is FilteredFeatureLayerDataSource
              && ((FilteredFeatureLayerDataSource)layerItem.DataSource).ParentDataSourceId == filteredDataSource.ParentDataSourceId))
        return true;

      return false;
    }

    private static int GetDataSourceLayerIndex(FeatureLayerDataSource dataSource, MapWidgetViewModel widget)
    {
      return int.MaxValue;
    }

    /// <summary>
    /// Selecting a map node only expands it.
    /// </summary>
    protected override void ItemSelected()
    {
      if (!IsExpanded)
        IsExpanded = true;
    }
  }
}
