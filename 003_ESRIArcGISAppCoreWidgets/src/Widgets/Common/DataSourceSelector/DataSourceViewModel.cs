/*
 * Wraps one selectable DataSource as a tree leaf, showing its name, a type-specific icon and a
 * combined SelectedName such as "Map1 - Parcels". It watches the source's IsBroken flag so it can
 * switch to a warning icon. When chosen, ItemSelected asks the owning selector whether the choice
 * is allowed, then either makes this node the selector's SelectedItem or schedules the previous
 * source to be reselected.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client.Tasks;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector
{
  /// <summary>
  /// A view model representing a data source node in the tree.
  /// </summary>
  internal class DataSourceViewModel : TreeViewItemViewModel
  {
    /// <summary>
    /// Owning selector, used for the veto check and to set its SelectedItem.
    /// </summary>
    private DataSourceSelectorViewModel _dataSourceSelector;
    /// <summary>
    /// Cached copy of DataSource.IsBroken, so the Image notification fires only when the flag
    /// flips.
    /// </summary>
    private bool _isBroken;

    public DataSourceViewModel(DataSourceSelectorViewModel dataSourceSelector, TreeViewItemViewModel parent, DataSource dataSource, string parentName)
      : base(parent, false)
    {
      _dataSourceSelector = dataSourceSelector;

      DataSource = dataSource;
      DataSource.PropertyChanged += DataSource_PropertyChanged;
      IsBroken = DataSource.IsBroken;

      // With a parent name the display becomes "parent - name": for example, parentName "Map1" and
      // Name "Parcels" give "Map1 - Parcels"; without one it is just the source name.
      if (String.IsNullOrEmpty(parentName))
        SelectedName = Name;
      else
        SelectedName = parentName + " - " + Name;
    }

    void DataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Reacts only to IsBroken changes while this node is not broken. Events can therefore mark a
      // node broken, but only an explicit UpdateDataSourceState call returns it to normal.
      if (!e.PropertyNameIs(() => DataSource.IsBroken) || IsBroken)
        return;

      UpdateDataSourceState();
    }

    public DataSource DataSource { get; private set; }

    public string Name { get { return DataSource.Name; } }

    public string SelectedName
    {
      get;
      protected set;
    }

    public bool IsBroken
    {
      get
      {
        return _isBroken;
      }
      set
      {
        // Image depends on IsBroken, so its change is raised only when the stored value actually
        // changed.
        if (!SetProperty(ref _isBroken, value, () => IsBroken))
          return;

        NotifyPropertyChanged(() => Image);
      }
    }

    /// <summary>
    /// Re-reads the source's flag; this is the only path shown here that clears a broken state.
    /// </summary>
    public void UpdateDataSourceState()
    {
      IsBroken = DataSource.IsBroken;
    }

    public ImageSource Image
    {
      get
      {
        // The broken state overrides every type-specific icon.
        if (IsBroken)
          return new BitmapImage(new System.Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/Warning.png", System.UriKind.Relative));

        var layerDataSource = DataSource as FeatureLayerDataSource;
        if (layerDataSource != null)
        {
          string iconFile;
          // Point, polyline and polygon layers get geometry icons; any other geometry type shows
          // the table icon.
          switch (layerDataSource.FeatureLayer.LayerInfo.GeometryType)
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

        if (DataSource is FeatureSelectionDataSource)
          return new BitmapImage(new System.Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/SelectionDataSource16.png", System.UriKind.Relative));

        if (DataSource is FilteredFeatureLayerDataSource)
          return new BitmapImage(new System.Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/FilterDataSource.png", System.UriKind.Relative));

        if (DataSource is WidgetDataSource)
        {
          var widgetDs = (WidgetDataSource)DataSource;
          // A widget source without a thumbnail falls through to the later checks and, unless it
          // is also a feature-service or query source, ends with the custom icon.
          if (widgetDs.ThumbnailImage != null)
            return widgetDs.ThumbnailImage;
        }

        if (DataSource is FeatureServiceDataSource)
          return new BitmapImage(new System.Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/ServiceFeature16.png", System.UriKind.Relative));

        if (DataSource is QueryWidgetDataSource)
          return new BitmapImage(new System.Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/Query.png", System.UriKind.Relative));

        return new BitmapImage(new System.Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/CustomDataSource16.png", System.UriKind.Relative));
      }
    }

    protected override void ItemSelected()
    {
      // Choosing the current item again does nothing, so the veto check and the selector's setter
      // do not run twice.
      if (_dataSourceSelector.SelectedItem == this)
        return;

      if (_dataSourceSelector.CanSelectDataSourcePrompt(this))
      {
        // Hides the tree before SelectedItem's setter publishes the new DataSource.
        _dataSourceSelector.ShowTree = false;

        _dataSourceSelector.SelectedItem = this;
      }
      else
      {
        // Captures the currently published source so the delayed call restores it; the rejected
        // node is never published.
        var ds = _dataSourceSelector.DataSource;

        // Delay reselection of the data source to allow the ComboBox to be closed. This
        // prevents the SelectionChanged event from being fired.
        Util.DelayedCallback(1, 
          () => _dataSourceSelector.SelectDataSource(ds.Id));
      }
    }
  }
}
