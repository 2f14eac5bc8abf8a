/*
 * Represents one feature layer as a branch whose children are DataSourceViewModel leaves for that
 * layer. Each leaf is named after the map caption and the layer name. The constructor requires a
 * FeatureLayerDataSource: it reads the layer id and FeatureLayer from it and adds that source as
 * the first child. Selecting the node only expands it.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Tasks;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector
{
  /// <summary>
  /// A view model representing a layer node in the tree.
  /// </summary>
  internal class LayerViewModel : TreeViewItemViewModel
  {
    private DataSourceSelectorViewModel _dataSourceSelector;
    private MapWidgetViewModel _mapWidget;

    public LayerViewModel(DataSourceSelectorViewModel dataSourceSelector, TreeViewItemViewModel parent, MapWidgetViewModel mapWidget, DataSource dataSource) : base(parent, false)
    {
      _dataSourceSelector = dataSourceSelector;
      _mapWidget = mapWidget;

      // Both casts throw InvalidCastException for any other DataSource type.
      LayerId = ((FeatureLayerDataSource)dataSource).LayerId;
      FeatureLayer = ((FeatureLayerDataSource)dataSource).FeatureLayer;
      AddDataSource(dataSource);
    }

    public string LayerId { get; private set; }

    public FeatureLayer FeatureLayer { get; private set; }

    public string Name { get { return FeatureLayer.LayerInfo.Name; } }

    public ImageSource Image
    {
      get
      {
        string iconFile = null;
        switch (FeatureLayer.LayerInfo.GeometryType)
        {
          case GeometryType.Point:
            iconFile = "LayerPointService16.png";
            break;
          case GeometryType.Polyline:
            iconFile = "LayerLineService16.png";
            break;
          case GeometryType.Polygon:
            iconFile = "LayerPolygonService16.png";
            break;
          default:
            iconFile = "TableOpen16.png";
            break;
        }

        return new BitmapImage(new System.Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/" + iconFile, System.UriKind.Relative));
      }
    }

    internal void AddDataSource(DataSource dataSource)
    {
      // The prefix joins map caption and layer name, and DataSourceViewModel then appends the
      // source's name: caption "Map1", layer "Parcels" and source "Parcels" give "Map1 - Parcels -
      // Parcels".
      Children.Add(
        new DataSourceViewModel(_dataSourceSelector, this, dataSource,
          _mapWidget.Caption + " - " + Name));
    }

    protected override void ItemSelected()
    {
      if (!IsExpanded)
        IsExpanded = true;
    }
  }
}
