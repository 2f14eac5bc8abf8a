/*
 * Builds and runs the map widget's view model. It loads a web map, puts all its top-level layers
 * into one group layer with a fixed id, and publishes the web map's feature layers as data sources
 * that other widgets can consume. Configure opens MapDialogViewModel with ApplyDialogSettings as
 * its callback. That callback stores feature actions and tools, switches the basemap and syncs the
 * chosen data sources. When the map id changed or no map exists yet, it creates a new web map and
 * passes it to UpdateMap on the UI context. UpdateMap cancels queries, detaches events, removes
 * data sources and clears the shared lookups (_queries, _allFeatureLayerDataSources,
 * _popupDataSources, DataSources) before it sets Map and WebMap and calls Activate.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Linq;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.InputHandlers;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client.WebMap;
using System.Xml.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Webmap;
using ESRI.ArcGIS.AppCore.Infrastructure.Webmap.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Resources;
using ESRI.ArcGIS.AppCore.Resources;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.Client.Toolkit;
using ESRI.ArcGIS.Client.Toolkit.DataSources;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
  using Map = ESRI.ArcGIS.Client.Map;
  using Query = ESRI.ArcGIS.AppCore.Widgets.Query;
  using MapTool = ESRI.ArcGIS.AppCore.Widgets.Models.MapTools.MapTool;

  internal partial class MapWidgetViewModel : WidgetViewModel, IMapScreen
  {
    #region constants

    const string FollowedFeatureFeedbackGraphicLayerId = "FollowedFeatureFeedback";
    /// <summary>
    /// Id of the single group layer that MoveWebMapIntoAcceleratedDisplayLayer creates.
    /// GetMapLayers finds that layer by this same id, so the two must stay in step.
    /// </summary>
    const string AcceleratedWebMapLayerId = "AcceleratedWebMap";

    #endregion

    #region data

    private bool _mouseDown;
    private Point _mouseDownPoint;
    private bool _mouseMoved;

    private int _drawProgress;

    private bool _isUpdatingMap;
    /// <summary>
    /// Pending queries that Deactivate and UpdateMap cancel. Both walk a ToArray snapshot, so the
    /// loop still works if Cancel changes this list.
    /// </summary>
    private List<Query> _queries;

    private Query _findGraphicQuery;
    private Query _selectionQuery;

    private FeatureLayer _followedFeatureLayer;
    private bool _isCenteringOnFollowedFeature;
    private bool _mapExtentChangedRequestedByFollowedFeature;


    private MapPoint _popupMapLocation;
    private FeaturePopupResult _featurePopupResult;

    private Graphic _featureActionGraphic;
    private FeatureLayer _featureActionFeatureLayer;

    private InputHandler _inputHandler;

    private bool _ignoreSelectionChanged;

    #endregion

    #region public properties

    /// <summary>
    /// Starting with an empty delegate means the event can be raised without a null check.
    /// </summary>
    public event EventHandler Repaired = delegate { };

    #endregion

    #region private properties

    private Map _map;
    private WebMap _webmap;
    private ApplicationProperties _applicationProperties;
    private Exception _error;
    private FeaturePopupViewModel _featurePopup;
    
    private Dictionary<FeatureLayer, List<ZIndexHelper>> _zIndexLookup = new Dictionary<FeatureLayer, List<ZIndexHelper>>();
    IScreen _toolbar;

    private Graphic _followedFeature;
    /// <summary>
    /// Maps each feature layer to its data source. CreateFeatureLayerDataSource fills it and
    /// UpdateMap clears it. Dictionary.Add throws on a layer that is already present.
    /// </summary>
    private Dictionary<FeatureLayer, DataSource> _allFeatureLayerDataSources = new Dictionary<FeatureLayer, DataSource>();
    /// <summary>
    /// Keys are data source title and id joined by an underscore, compared without case. The same
    /// dictionary instance is handed to every data source through PopupDataSources, so all sources
    /// share one set of popups.
    /// </summary>
    private Dictionary<String, FeaturePopupDataSource> _popupDataSources = new Dictionary<String, FeaturePopupDataSource>(StringComparer.InvariantCultureIgnoreCase);

    private UIElement _printElement;

    private bool _showDrawProgress = true;
    private bool _showToolbar = true;
    private bool _showStatusBar = true;

    private ContextMenu _featureContextMenu;

    private bool _onHoldGestureOccurred;

    #endregion

    public MapWidgetViewModel(MapWidget widget)
    {
      Initialize(widget);
    }

    /// <summary>
    /// Starts with the default toolbar active. It makes sure PersistedDataSources is a list, so
    /// that CreateFeatureLayerDataSource can later add filtered sources to it.
    /// </summary>
    void Initialize(MapWidget widget)
    {
      Widget = widget;

      DefaultToolbar = new MapToolbarViewModel(this);
      Toolbar = DefaultToolbar;

      StatusBar = new MapStatusBarViewModel(this);

      DataSources = new ObservableCollection<DataSource>();
      if (MapWidget.PersistedDataSources == null)
      {
        MapWidget.PersistedDataSources = new List<DataSource>();
      }

      Widget.PropertyChanged += Widget_PropertyChanged;

      _queries = new List<Query>();

      FindFeatureActions();
    }

    public Map Map
    {
      get { return _map; }
      private set
      {
        // The change is raised before WrapAround and SnapToLevels are set, so listeners see the
        // new map before those two flags are applied.
        SetProperty(ref _map, value, "Map");

        // Assigning null makes these accesses throw. The empty catch lets the setter still
        // complete after the property change has been raised.
        try
        {
          _map.WrapAround = true;
          _map.SnapToLevels = true;
        }
        catch (Exception)
        {
        }
      }
    }

    public MapWidget MapWidget { get { return (MapWidget)Widget; } }

    public WebMap WebMap
    {
      get { return _webmap; }
      private set
      {
        // A map rebuilt for the widget keeps the basemap switch that was set for it.
        var turnOffBasemap = ApplicationProperties.TurnOffBasemap;
        if (SetProperty(ref _webmap, value, () => WebMap))
        {
          // The new properties come from the new web map. A non-null TurnOffBasemap read before
          // the swap is written back over them: true set by the dialog survives a reload, while
          // null lets the web map's own value stand.
          _applicationProperties = ApplicationProperties.FromWebMap(value);
          if (turnOffBasemap != null)
            _applicationProperties.TurnOffBasemap = turnOffBasemap;
          NotifyPropertyChanged(() => ApplicationProperties);
        }
      }
    }

    // Read once per web map, so what the widget sets on it (TurnOffBasemap) stays.
    public ApplicationProperties ApplicationProperties
    {
      // The properties are built lazily on first read. The WebMap setter replaces them whenever
      // the web map changes.
      get { return _applicationProperties ?? (_applicationProperties = ApplicationProperties.FromWebMap(WebMap)); }
    }

    void SetMapTips(IEnumerable<Layer> layers)
    {
      // Without a running WPF Application, no layer's map tip is changed.
      if (Application.Current == null)
        return;

      // Only leaf graphics layers are visited. A feature layer with a URL gets a tip built from
      // its data source; every other graphics layer, including a feature layer without a URL, has
      // its tip cleared.
      foreach (var layer in layers.EnumerateLeaves().OfType<GraphicsLayer>())
      {
        var featureLayer = layer as FeatureLayer;
        if (featureLayer != null && !String.IsNullOrEmpty(featureLayer.Url))
        {
          FeatureLayerDataSource featureLayerDataSource = FindDataSource(featureLayer);
          featureLayer.MapTip = new ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config.FeatureLayerMapTip(featureLayerDataSource, Map);
        }
        else
        {
          layer.MapTip = null;
        }
      }
    }

    /// <summary>
    /// THIS IS REPLACES THE map full extent zoomTo command.
    /// Have to do this so we can check if the full-extent is covered by filled resolution levels.
    /// </summary>
    public void ZoomTo(Envelope extent)
    {
      // The basemap is searched among the children of the group layer, not among the map's
      // top-level layers.
      Layer baselayer = GetMapLayers(this.Map).FirstOrDefault(l => Document.GetIsBaseMap(l));
      TiledLayer tiledBasemap = baselayer as TiledLayer;

      // if it is a tiled map service map -- we have add "snap to levels" logic.
      if (tiledBasemap == null || !this.Map.SnapToLevels)
      {
        this.Map.ZoomTo(extent);
        return;
      }

      // A missing spatial reference is filled in on the caller's envelope object itself.
      if (extent.SpatialReference == null)
      {
        extent.SpatialReference = this.Map.SpatialReference;
      }

      var tileInfo = tiledBasemap.TileInfo;

      // try to find "filled" levels that will cover this extent.
      for (int i = tileInfo.Lods.Length - 1; i >= 0; i--)
      {
        Envelope lod = FindExtentFromResolution(this.Map, tileInfo.Lods[i].Resolution, extent.GetCenter());
        if (Contains(lod, extent))
        {
          this.Map.ZoomTo(lod);
          return;
        }
      }

      //okay -- none of the predetermides LODs will cover this extent. 
      // zoom to the extent and move on.
      this.Map.ZoomTo(extent);
    }

    /// <summary>
    /// Edges count as inside. Spatial references are not compared.
    /// </summary>
    private static bool Contains(Envelope e, Envelope other)
    {
      return (e.XMin <= other.XMin && e.XMax >= other.XMax && e.YMin <= other.YMin && e.YMax >= other.YMax);
    }
    /// <summary>
    /// Pixels times map units per pixel, half on each side of the center. For example, center
    /// (0,0), 400x200 px at resolution 2 gives xmin -400, xmax 400, ymin -200, ymax 200. If
    /// ActualWidth and ActualHeight are 0, the envelope shrinks to the center point.
    /// </summary>
    private static Envelope FindExtentFromResolution(Map map, double resolution, MapPoint center)
    {
      double height = map.ActualHeight;
      double width = map.ActualWidth;
      double mapWidth = resolution;

      double xmin = center.X - (((width / 2.0)) * mapWidth);
      double ymin = center.Y - (((height / 2.0)) * mapWidth);
      double xmax = center.X + (((width / 2.0)) * mapWidth);
      double ymax = center.Y + (((height / 2.0)) * mapWidth);

      var ret = new Envelope(xmin, ymin, xmax, ymax);
      ret.SpatialReference = map.SpatialReference;
      return ret;
    }

    internal LayerCollection Layers { get { return GetMapLayers(Map); } }
    /// <summary>
    /// Requires a map that has been passed through MoveWebMapIntoAcceleratedDisplayLayer. The cast
    /// expects the layer under that id to be a GroupLayerBase.
    /// </summary>
    internal static LayerCollection GetMapLayers(Map map)
    {
      var webmap = (GroupLayerBase)map.Layers[AcceleratedWebMapLayerId];
      return webmap.ChildLayers;
    }

    /// <summary>
    /// Only top-level KmlLayers are removed. They are collected first because removing items from a
    /// collection while enumerating it throws.
    /// </summary>
    static void RemoveUnsupportedLayers(Map map)
    {
      // KML service is currently not supported by webmap widget
      var layersToRemove = new List<Layer>();
      foreach (var layer in map.Layers)
        if (layer as KmlLayer != null)
          layersToRemove.Add(layer);

      foreach (var layer in layersToRemove)
        map.Layers.Remove(layer);
    }

    /// <summary>
    /// Moves every remaining top-level layer, in order, into one group layer.
    /// _useAcceleratedDisplay decides whether that group is an AcceleratedDisplayLayers or a plain
    /// GroupLayer. The map's list is then cleared and holds only the group.
    /// </summary>
    internal static void MoveWebMapIntoAcceleratedDisplayLayer(WebmapHelper.WebmapResult result)
    {
      RemoveUnsupportedLayers(result.Map);

      GroupLayerBase accLayer;

      if (_useAcceleratedDisplay)
      {
        accLayer = new AcceleratedDisplayLayers() { ID = AcceleratedWebMapLayerId };
      }
      else
      {
        accLayer = new GroupLayer() { ID = AcceleratedWebMapLayerId };
      }

      foreach (var layer in result.Map.Layers)
      {
        accLayer.ChildLayers.Add(layer);
      }

      result.Map.Layers.Clear();
      result.Map.Layers.Add(accLayer);
    }

    /// <summary>
    /// Cancels all outstanding queries, including the find and selection queries, detaches from the
    /// map if one is set, and removes data sources. It then drops the toolbar and the widget's map
    /// tools.
    /// </summary>
    public override void Deactivate()
    {
      foreach (var query in _queries.ToArray())
        query.Cancel();

      if (_findGraphicQuery != null)
        _findGraphicQuery.Cancel();

      if (_selectionQuery != null)
        _selectionQuery.Cancel();

      if (Map != null)
      {
        DetachFromMapEvents();
      }

      IntervalHelpers = null;

      RemoveDataSources();

      this.Toolbar = null;
      MapWidget.MapTools = null;
    }

    public override bool IsDataSourceConsumer { get { return true; } }
    /// <summary>
    /// Ids are read from the current DataSources each time this property is called.
    /// </summary>
    public override string[] DataSourceIds { get { return DataSources.Select(dataSource => dataSource.Id).ToArray(); } }

    /// <summary>
    /// Runs the update on the application dispatcher. Because the method is async void, callers
    /// cannot await it or see when it finishes. It needs Application.Current to be set.
    /// </summary>
    public async override void DataSourceUpdated(DataSource dataSource)
    {
      await UpdateDataSource(dataSource, Application.Current.Dispatcher);
    }

    public override void DataSourceRemoved(DataSource dataSource)
    {
      RemoveDataSource(dataSource);
    }

    public override bool IsDataSourceProvider { get { return true; } }

    public override bool CanConfigure
    {
      get { return true; }
    }

    public override bool Configure(ViewModel owner, IList<DataSource> dataSources)
    {
      // ApplyDialogSettings is passed as the callback that applies the dialog's choices. Configure
      // reports success only when the dialog returns true.
      var dialog = new MapDialogViewModel(this, ApplyDialogSettings);
      return DialogManager.ShowDialog(dialog, owner) == true;
    }
    
    /// <summary>
    /// Set while a new web map is being created and installed in ApplyDialogSettings.
    /// </summary>
    public bool IsUpdatingMap
    {
      get { return _isUpdatingMap; }
      private set { SetProperty(ref _isUpdatingMap, value, "IsUpdatingMap"); }
    }

    async Task ApplyDialogSettings(MapDialogViewModel dialog)
    {
      CreateFeatureActionXElement(dialog.FeatureActions, MapWidget.FeatureActions);
      CreateMapToolXElement(dialog.SelectedMapTools, MapWidget.MapTools);

      MapWidget.FeatureActions = dialog.FeatureActions;
      MapWidget.MapTools = dialog.SelectedMapTools;
      DefaultToolbar.UpdateTools();

      // Returns null when the web map lists no basemaps. Otherwise it returns the id of the first
      // listed basemap whose id equals the chosen value.
      Func<WebMap, string, string> changeWebMapBasemapAction = (webmap, basemap) =>
        {
          if (webmap != null && webmap.Service != null && webmap.Service.Basemaps != null && webmap.Service.Basemaps.Any())
          {
            var webmapBasemap = webmap.Service.Basemaps.FirstOrDefault(b => WebmapHelper.GetBasemapId(b) == basemap);
            string webmapBasemapId = WebmapHelper.GetBasemapId(webmapBasemap);

            return webmapBasemapId;
          }
          return null;
        };

      if (dialog.SelectedBasemap == DialogResources.Resources.NoBasemap)
      {
        this.MapWidget.ChangeBasemap(null);
      }
      else
      {
        // When the web map's service lists the chosen basemap, its id is taken; else the dialog's
        // choice as it is.
        this.MapWidget.ChangeBasemap(changeWebMapBasemapAction(WebMap, dialog.SelectedBasemap) ?? dialog.SelectedBasemap);
      }

      // TurnOffBasemap becomes true or null, never false. The widget's flag maps null to false:
      // choosing NoBasemap gives true/true, and choosing any basemap gives null/false.
      if (dialog.SelectedBasemap == DialogResources.Resources.NoBasemap)
      {
        ApplicationProperties.TurnOffBasemap = true;
      }
      // If the user selects a basemap -- the property is cleared.
      else
      {
        ApplicationProperties.TurnOffBasemap = null;
      }
      MapWidget.TurnOffBasemap = ApplicationProperties.TurnOffBasemap ?? false;

      // sync up data sources (if any)
      SelectedDataSources.Clear();
      foreach (var ds in dialog.SelectedDataSources)
      {
        SelectedDataSources.Add(ds.DataSource);
      }
      await UpdateDataSources(dialog);

      // Rebuilding the map is skipped without a running application, while the web map is being
      // changed elsewhere, or when the widget keeps the web map it shows.
      if (Application.Current == null || WebmapHelper.IsWebMapBeingMutated || (Map != null && dialog.MapId == MapWidget.MapId))
        return;

      try
      {
        // Create a unique Id for the map to differentiate it from other maps with the same WebMapId.
        DateTime now = DateTime.Now;
        // Map id, then year, month, day, hour, minute, second and millisecond, joined with dashes
        // and not zero-padded. It differs from another load of the same map only if the two start
        // in different milliseconds.
        string uid = string.Format("{0}_{1}-{2}-{3}-{4}-{5}-{6}-{7}", dialog.MapId, now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond);


        // A map that loads replaces the current one in UpdateMap, which detaches it first.
        this.IsUpdatingMap = true;

        // The continuation runs on the synchronization context captured here. Unwrap makes the
        // await wait for UpdateMap as well, so finally clears IsUpdatingMap only after the map is
        // replaced. A faulted creation task rethrows when Result is read, and the catch block
        // records that error.
        await WebmapHelper.CreateWebmap(dialog.MapId, MapSettings(), uid)
                             .ContinueWith(async t => {
                                                        // A web map that fails to load leaves the map as it was, with the error shown.
                                                        if (t.Result.Map == null)
                                                        {
                                                          Error = t.Result.Error;
                                                          return;
                                                        }
                                                        MoveWebMapIntoAcceleratedDisplayLayer(t.Result);
                                                        await UpdateMap(t.Result.Map, t.Result.Webmap, dialog.MapId, t.Result.Error);
                                                      }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
      }
      catch (Exception e)
      {
        Error = e;
      }
      finally
      {
        this.IsUpdatingMap = false;
      }
    }

    // The settings the widget's map is built with: no basemap when it is turned off.
    private WebmapHelper.MapSettings MapSettings()
    {
      return new WebmapHelper.MapSettings { TurnOffBasemap = ApplicationProperties.TurnOffBasemap ?? false };
    }

    private static XElement CreateFeatureActionXElement(IEnumerable<FeatureAction> featureActions, IEnumerable<FeatureAction> previous)
    {
      return new XElement("featureActions");
    }

    private static XElement CreateMapToolXElement(IEnumerable<MapTool> mapTools, IEnumerable<MapTool> previous)
    {
      return new XElement("mapTools");
    }

    /// <summary>
    /// Returns early when given the map already shown. Otherwise every piece of old state is torn
    /// down before the new map is assigned.
    /// </summary>
    private async Task UpdateMap(Map map, WebMap webmap, string webmapId, Exception error)
    {
      if (map == Map)
        return;

      FeaturePopupResult = null;

      Toolbar.Deactivate();
      // The tools leave the old map; Activate puts them on the new one.
      DefaultToolbar.DeactivateTools();
      RemoveDataSources();
      RemoveDataSource(DataSources);

      // Both lookups must be empty before Activate creates new data sources, because
      // CreateFeatureLayerDataSource uses Add, which throws on a key that is already present.
      _allFeatureLayerDataSources.Clear();
      _popupDataSources.Clear();

      foreach (var query in _queries.ToArray())
        query.Cancel();

      if (_selectionQuery != null)
        _selectionQuery.Cancel();

      if (Map != null)
      {
        DetachFromMapEvents();
      }

      // Map is set before WebMap, and the WebMap setter rebuilds ApplicationProperties. Error is
      // set even when a map did load, so a partial load can still show its error.
      Map = map;
      WebMap = webmap;
      Error = error;
      MapWidget.MapId = webmapId;
      // Activate attaches to the map's events, sets up its layers and makes its data sources.
      if (map != null)
        await Activate(map, webmap);
    }

    public override string[] ReferencedItems
    {
      get
      {
        // The map's own id comes first, then each operational layer's item id. Empty ids are
        // skipped and duplicates are kept.
        var ids = new List<string>();

        if (!string.IsNullOrEmpty(MapWidget.MapId))
          ids.Add(MapWidget.MapId);

        if (WebMap == null)
          return ids.ToArray();

        foreach (var layer in WebMap.OperationalLayers)
          if (!string.IsNullOrEmpty(layer.ItemId))
            ids.Add(layer.ItemId);

        return ids.ToArray();
      }
    }

    public override object[] Extensions
    {
      get
      {
        // A custom action contributes its adapter's action, and an add-in action or tool
        // contributes its add-in id. Any other item is added as itself.
        var exts = new List<object>();

        if (MapWidget.FeatureActions != null)
        {
          foreach (var fa in MapWidget.FeatureActions)
          {
            if (fa is CustomAction)
              exts.Add(((CustomAction)fa).Adapter.Action);
            else if (fa is AddinAction)
              exts.Add(((AddinAction)fa).AddinId);
            else
              exts.Add(fa);
          }
        }

        if (MapWidget.MapTools != null)
        {
          foreach (var mt in MapWidget.MapTools)
          {
            var customTool = mt as CustomTool;
            if (mt is CustomTool)
            {
              // A custom tool without an adapter contributes nothing.
              if (customTool.Adapter != null)
                exts.Add(customTool.Adapter.Visual);
            }
            else if (mt is AddinTool)
            {
              exts.Add(((AddinTool)mt).AddinId);
            }
            else
              exts.Add(mt);
          }
        }

        // When nothing was collected, an empty array is returned rather than null.
        if (exts.Count == 0)
          return new object[0];

        return exts.ToArray();
      }
    }

    public FeaturePopupViewModel FeaturePopup
    {
      get { return _featurePopup; }
      // The old popup is deactivated before the swap and the new one activated after it. Assigning
      // the same instance deactivates and then reactivates it.
      set
      {
        if (_featurePopup != null)
        {
          _featurePopup.Deactivate();
        }
        SetProperty(ref _featurePopup, value, "FeaturePopup");
        if (_featurePopup != null)
        {
          _featurePopup.Activate();
        }
      }
    }

    /// <summary>
    /// Makes top-level feature layers query on demand, with geometry offsets set from the map's
    /// current resolution. It clears their map tips and hooks the right-click handler.
    /// </summary>
    void SetupDefaultFeatureLayerProperties(IEnumerable<Layer> layers)
    {
      foreach (var layer in layers.OfType<FeatureLayer>())
      {
        layer.Mode = FeatureLayer.QueryMode.OnDemand;
        layer.MaxAllowableOffset = Map.Resolution;
        layer.MouseRightButtonDown += FeatureLayer_MouseRightButtonDown;
        layer.MapTip = null;
      }
    }

    /// <summary>
    /// Each data source's layer is hooked up and switched to snapshot mode, with no auto-save, no
    /// client caching and no edit validation.
    /// </summary>
    void UpdateFeatureLayerProperties(IEnumerable<FeatureLayerDataSource> dataSources)
    {
      foreach (var featureLayer in dataSources.Where(d => d.FeatureLayer != null).Select(d => d.FeatureLayer))
      {
        AttachToFeatureLayer(featureLayer);
        featureLayer.AutoSave = false;
        featureLayer.DisableClientCaching = true;

        featureLayer.ValidateEdits = false;
        featureLayer.Mode = FeatureLayer.QueryMode.Snapshot;
      }
    }

    void LinkSelectionDataSourcesToParents(IEnumerable<FeatureLayerDataSource> featureLayerDataSources)
    {
      if (!ProvidedSelectionDataSources.Any())
        return;

      // A selection source whose parent did not load (its layer has gone) stays unlinked.
      // ToDictionary throws if two sources share an id.
      var lookup = featureLayerDataSources.ToDictionary(f => f.Id);
      foreach (var selectionDataSource in ProvidedSelectionDataSources.Where(s => lookup.ContainsKey(s.ParentDataSourceId)))
      {
        var parent = lookup[selectionDataSource.ParentDataSourceId];
        selectionDataSource.ParentDataSource = parent;

        if (selectionDataSource.FeatureLayer != null)
          selectionDataSource.FeatureLayer.SelectionColor = AppResources.Dictionary["FeatureSelectionBrush"] as Brush;
      }
    }

    void LinkFilteredDataSourcesToParents(IEnumerable<FeatureLayerDataSource> featureLayerDataSources)
    {
      if (!ProvidedFilteredDataSources.Any())
        return;

      // Every parent id must be present and ids must be unique.
      var lookup = featureLayerDataSources.ToDictionary(f => f.Id);
      foreach (var filteredDataSource in ProvidedFilteredDataSources)
      {
        var parent = lookup[filteredDataSource.ParentDataSourceId];
        filteredDataSource.ParentDataSource = parent;
      }
    }

    /// <remarks>
    /// This method is made public for unit testing purpose.
    /// </remarks>
    public async Task<FeatureLayerDataSource> CreateFeatureLayerDataSource(WebMapLayer webmapLayer, FeatureLayer featureLayer, bool autoUpdate = false)
    {
      // Queries go to the feature layer's own service URI.
      var queryTask = new QueryTask(featureLayer.ServiceUri);
      try
      {
        // Not sure why but the PopUpInfo.ShowGeometry can still be false while the 
        // webmap.popupInfo.showAttachments is true.
        IEnumerable<FeaturePopupAttachment> attachments = null;
        // Attachments are built when either ShowGeometry or ShowAttachments is set. Media entries
        // without an Item are skipped.
        if ((webmapLayer.PopUpInfo != null && webmapLayer.PopUpInfo.ShowGeometry) ||
             (webmapLayer.PopUpInfo != null && webmapLayer.PopUpInfo.ShowAttachments))
        {
          // The LINQ query is deferred, so the entries are rebuilt each time Attachments is
          // enumerated.
          attachments = from attachment in webmapLayer.PopUpInfo.MediaInfos
                        where attachment.Item != null
                        select new FeaturePopupAttachment()
                        {
                          AttachmentField = attachment.Item.AttachmentField,
                          DisplayType = attachment.Item.DisplayType,
                          Title = attachment.Item.Title,
                          Caption = attachment.Item.Caption,
                          HyperLink = attachment.Item.GetHyperLink()
                        };
        }

        // The container is identified by the web map layer's id alone. The data source id also
        // carries the widget id.
        var featureContainer = new FeatureContainer(featureLayer) { HandlesSession = true, Id = webmapLayer.ID };
        var datasource = new FeatureLayerDataSource
        {
          // The map, its layer and an id that stays the same at every load let feature actions
          // find this map and other widgets find this source after a reload.
          Id = MapWidget.Id + "_" + webmapLayer.ID,
          MapId = MapWidget.Id,
          LayerId = webmapLayer.ID,
          FeatureLayer = featureLayer,
          FeatureContainer = featureContainer,
          Title = webmapLayer.Title,
          QueryTask = queryTask,
          MaxRecords = 300,
          AutoUpdate = autoUpdate,
          PopupLayer = webmapLayer,
          DataSourceUpdater = this,
          PopupDataSources = _popupDataSources,
          GridVisibleColumns = webmapLayer.PopUpInfo != null ? new List<string>(webmapLayer.PopUpInfo.GetVisibleFieldNames()) : null,
          Attachments = attachments
        };

        // Create Filtered DataSource Using Webmap Layer Definition
        // But don't create for DataSources that were already defined
        // by the Widget
        if ((MapWidget.PersistedDataSources == null 
              || !MapWidget.PersistedDataSources.OfType<FilteredFeatureLayerDataSource>().Any(d => d.ParentDataSourceId == datasource.Id))
            && webmapLayer.FeatureFilter != null 
            && webmapLayer.FeatureFilter.FilterBlocks != null 
            && webmapLayer.FeatureFilter.FilterBlocks.Count > 0)
        {
          FilteredFeatureLayerDataSource filteredFL = new FilteredFeatureLayerDataSource();
          filteredFL.ParentDataSource = datasource;            
          filteredFL.ParentDataSourceId = datasource.Id;
          filteredFL.Filter = new RelationshipFilter(webmapLayer.FeatureFilter);
          MapWidget.PersistedDataSources.Add(filteredFL);
        }

        // For example, title "Parcels" and id "w1_l2" give the key "Parcels_w1_l2".
        var configName = datasource.Title + "_" + datasource.Id;

        datasource.CachedPopup = new FeaturePopupDataSource(webmapLayer.PopUpInfo, featureLayer.LayerInfo.Fields, featureLayer);
        // A key that is already present, compared without case, throws here. In that case the
        // source is never added to DataSources or to the layer lookup, and the method returns
        // null.
        _popupDataSources.Add(configName, datasource.CachedPopup);

        DataSources.Add(datasource);
        _allFeatureLayerDataSources.Add(featureLayer, datasource);
        return datasource;
      }
      catch (Exception exception)
      {
        // Any failure is reported under the widget's id and the method returns null, so callers
        // must handle a null source.
        NotifyError(exception, Widget.Id);
      }

      return null;
    }

  }
}
