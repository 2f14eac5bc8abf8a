using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Toolkit.DataSources;
using ESRI.ArcGIS.Client.WebMap;
using Geometry=ESRI.ArcGIS.Client.Geometry.Geometry;
using System.Threading.Tasks;
using System.Threading;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
	/// <summary>
	/// Provides behaviors for a Map Widget.
	/// </summary>
	internal partial class MapWidgetViewModel : WidgetViewModel, IMapScreen
	{
		#region public methods
		public async Task<DynamicMapServiceDataSource> CreateDynamicFeatureLayerDataSource(WebMapLayer webmapLayer,
			FeatureLayer featureLayer, string serviceName, int sublayerId, string layerName,
			List<string> groups = null, bool autoUpdate = false)
		{
			string sublayerDetails = "";
			if (layerName != null)
				sublayerDetails = ", " + layerName;
			else {
				// No layer name was passed in, so the sublayer name is looked up from the dynamic
				// map service metadata at the feature layer's URL.
				MapServiceMetadata.WebServiceInfo info =
				await MapServiceMetadata.WebServiceMetadataCache.GetDynamicMapServiceMetadata(featureLayer.Url);
				string subLayerName = GetSubLayerName(info, sublayerId);
				sublayerDetails = ", " + subLayerName;
			}
			string source = serviceName + sublayerDetails;
			// A web map layer's title takes precedence over the service and sublayer composite
			// built above.
			if (webmapLayer != null)
				source = webmapLayer.Title;
			string storagePath = IsolatedStorageHelper.GetStoragePath();
			// The persisted Id always contains a non-empty name segment, so a missing title cannot
			// produce an Id ending in a bare underscore.
			string srcifnull = string.IsNullOrWhiteSpace(source) ? "NONAME" : source;
			string persistIdBase = Path.Combine(storagePath,
				MapWidget.Id + "_" + serviceName + "_" + sublayerId + "_" + srcifnull);
			string persistId = persistIdBase;
			bool layerExists = true;
			int dupFileCount = 0;
			// Appends _1, _2, ... to the base path until no persisted source has a matching Id.
			// The match ignores case, so a base name differing only in case also counts as taken.
			// For example, if "..._3_Roads" and "..._3_Roads_1" both exist, the new Id becomes
			// "..._3_Roads_2".
			while (layerExists)
			{
				bool featureExists = false;
				foreach (var d in MapWidget.PersistedDataSources)
				{
					if (string.Compare(d.Id, persistId, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						featureExists = true;
						break;
					}
				}
				layerExists = featureExists;
				if (layerExists)
				{
					dupFileCount++;
					persistId = persistIdBase + "_" + dupFileCount;
				}
			}

			DynamicMapServiceDataSource dynamicMapServiceDataSource =
					new DynamicMapServiceDataSource(source, featureLayer, webmapLayer, this, persistId);

			if (dynamicMapServiceDataSource != null)
			{
				dynamicMapServiceDataSource.PropertyChanged += dynamicMapServiceDataSource_PropertyChanged;

				//Ok to do if marked with INotifyPropertyChanged (DataSouce has that marked).
				if (!string.IsNullOrWhiteSpace(source))
					dynamicMapServiceDataSource.Name = MapName = source;
				else if(!string.IsNullOrWhiteSpace(layerName))
					dynamicMapServiceDataSource.Name = MapName = layerName;
				dynamicMapServiceDataSource.ServiceName = serviceName;
				// Kept with the source so that the next load finds its web map layer and sublayer;
				// the dialog passes no web map layer, and its service name is the layer's id.
				dynamicMapServiceDataSource.LayerId = webmapLayer != null ? webmapLayer.ID : serviceName;
				dynamicMapServiceDataSource.SubLayerId = sublayerId;

				dynamicMapServiceDataSource.FeatureLayer = featureLayer;
				dynamicMapServiceDataSource.AddGroups(groups);
			}
			//Ok to do since we are adding this to the persisted store.
			MapWidget.PersistedDataSources.Add(dynamicMapServiceDataSource);

			// The layer Id combines the service, the sublayer and this widget's Id. The same
			// sublayer shown in two map widgets therefore gets distinct layer Ids.
			featureLayer.ID = serviceName + "_" + sublayerId + "_" + MapWidget.Id;

			IList<ESRI.ArcGIS.Client.Layer> layers = GetServiceLayers(featureLayer);
			// Layers that do not belong to the web map's basemap are appended at the end of the
			// map's layers. Basemap layers are placed relative to their web map layer instead.
			if (!WebMap.BaseMap.Layers.Contains(webmapLayer))
			{
				Layers.Add(featureLayer);
			}
			else
			{
				//Don't use LayeCollection.Insert, as it has bugs when layer's being added have an index smaller than the layer there is currently at the desired index, it moves the layer 1 index too high.
				WebMap.MapOperationalLayers.Insert(webmapLayer, featureLayer);
			}
			PersistDataSources();

			// If the operation already knows a source with this Id, only its layer list is
			// updated. Otherwise the new source is registered through an undoable add-data-source
			// operation.
			DynamicMapServiceDataSource dynamicMapServiceDataSourceFound =
				OperationViewModel.Instance.FindDataSource(dynamicMapServiceDataSource.Id) as DynamicMapServiceDataSource;
			if (dynamicMapServiceDataSourceFound == null)
			{
				dynamicMapServiceDataSourceFound = dynamicMapServiceDataSource;
				dynamicMapServiceDataSourceFound.Layers = layers;
				OperationViewModel.Instance.AddOperation(new AddDataSourceOperation(dynamicMapServiceDataSource));
			}
			else
			{
				//Ok to do if marked with INotifyPropertyChanged (DataSouce has that marked).
				dynamicMapServiceDataSourceFound.Layers = layers;
			}
			if (autoUpdate)
				dynamicMapServiceDataSource.AutoUpdate = autoUpdate;
			return dynamicMapServiceDataSource;
		}

		/// <summary>
		/// Recurses into Sublayers, so every checked layer at any depth gets a source, and every
		/// unchecked one loses its source. New and removed sources are collected into the two lists
		/// that the caller passes in.
		/// </summary>
		private async Task UpdateDataSources(IList<Common.DataSourceSelector.TreeViewItemViewModel> layers, List<DataSource> dataSourcesToAdd, List<DataSource> dataSourcesToRemove)
		{
			foreach (Config.MapFeatureLayerViewModel layerViewModel in layers)
			{
				if (layerViewModel != null)
				{
					if (layerViewModel.LayerChecked && layerViewModel.DataSource == null)
					{
						if (layerViewModel.DataSource == null)
							layerViewModel.DataSource = (DataSource)(await CreateDynamicFeatureLayerDataSource(null, layerViewModel.FeatureLayer, layerViewModel.ServiceName, layerViewModel.LayerInfo.Id, layerViewModel.LayerInfo.Name));
						dataSourcesToAdd.Add(layerViewModel.DataSource);
					}
					else if (!layerViewModel.LayerChecked && layerViewModel.DataSource != null)
					{
						RemoveDataSource(layerViewModel.DataSource);
						dataSourcesToRemove.Add(layerViewModel.DataSource);
						layerViewModel.DataSource = null;
					}

					// maps should not have nested groups
					await UpdateDataSources(layerViewModel.Sublayers, dataSourcesToAdd, dataSourcesToRemove);
				}
			}
		}

		private async Task UpdateDataSources(MapDialogViewModel dialog)
		{
			List<DataSource> dataSourcesToAdd = new List<DataSource>(),
				dataSourcesToRemove = new List<DataSource>();

			foreach (Config.MapDynamicMapServiceViewModel dynamicServiceViewModel in dialog.DynamicServices)
			{
				if (dynamicServiceViewModel.ServiceChecked)
				{
					foreach (Config.MapFeatureLayerViewModel layerViewModel in dynamicServiceViewModel.Layers)
                    {
                        // Layers of a checked service take the service's name before their sources
                        // are created, because that name is part of the persisted Id and the layer
                        // Id.
                        layerViewModel.ServiceName = dynamicServiceViewModel.Name;
					}
				}
				await UpdateDataSources(dynamicServiceViewModel.Layers, dataSourcesToAdd, dataSourcesToRemove);
			}
			// Add the new data sources and call refresh for each data source.
			List<DataSource> dataSourceRefreshed = new List<DataSource>();

			if (dataSourcesToAdd.Count > 0)
			{

				List<DataSource> dataSources = new List<DataSource>();
				dataSourcesToAdd.ForEach(dS =>
				 {
					 if (dS.ParentDataSource != null)
					 {
						 // A sublayer whose parent is not in this same batch is skipped here. It
						 // gets no handler and no AutoRefresh change, and is not added to the
						 // map's sources in this pass.
						 if (dataSourcesToAdd.Where(fS => fS.Id == dS.ParentDataSource.Id).Count() <= 0)
							 return; //continue... don't add sublayers to the datasources yet.
					 }
					 // Automatic refresh is turned off before the source is added, because each
					 // source is refreshed explicitly further down in this method.
					 dS.AutoUpdate = false;
					 dS.PropertyChanged += dynamicMapServiceDataSource_PropertyChanged;
					 // When the Symbology or Statistics helpers already provide a source with the
					 // same Id, that instance is registered instead, so that only one object per
					 // Id is tracked.
					 DataSource providedDataSource = DataSource.FindInDataSources(Symbology.ProvidedDataSources, dS.Id);
                     if (providedDataSource != null)
					 {
						 dataSources.Add(providedDataSource);
						 return;//continue
					 }
					 providedDataSource = DataSource.FindInDataSources(Statistics.ProvidedDataSources, dS.Id);
					 if (providedDataSource != null)
					 {
						 dataSources.Add(providedDataSource);
						 return;//continue
					 }
					 dataSources.Add(dS);
				 });
				AddDataSource(dataSources);
				List<DataSource> dSources = new List<DataSource>();
				try
				{
					foreach (var ds in dataSources)
					{
						if (ds is DynamicMapServiceDataSource)
						{
							//we want the parents to be refreshed first so their fields info can be copied to their uninitializedsublayers
							//child layers will then have the correct edit rights and fields info immediately
							if (ds.ParentDataSource == null)
								dSources.Add(ds);
							else
								dSources.Insert(0, ds);
						}
						else await ds.RefreshAsync();
					}
					// Walks the collected sources from last to first; top-level sources were appended
					// and sublayers inserted at the front above, so parents are handled before their
					// sublayers.
					for (int i = dSources.Count - 1; i >= 0; i--)
					{
						DynamicMapServiceDataSource dms = dSources[i] as DynamicMapServiceDataSource;
						if (dms.ParentDataSource != null)
						{
							if (dataSources.Contains(dms.ParentDataSource))
								dms.PopulateSubLayer((dms.ParentDataSource as DynamicMapServiceDataSource).FeatureLayer);
						}
						// The refresh is started without being awaited. Its errors surface through
						// CheckErrors, not through the surrounding catch, so this loop does not
						// wait for one service before starting the next.
						dms.RefreshAsync().CheckErrors();
					}
				}
				catch (Exception exception)
				{
					// Failures from the awaited refreshes are only logged. Sources already added
					// stay in place, and the removals below still run.
					new Exception("Unexpected error in DataSource.RefreshAsync(). Refresh failed.", exception)
						.Log();
				}
			}
			// Remove the deleted data sources
			if (dataSourcesToRemove.Count > 0)
				RemoveDataSource(dataSourcesToRemove);
		}

		private DataSource FindProvidedDataSource(DataSource dataSource)
		{
			return DataSources.FirstOrDefault(
					dS => dS.Id == dataSource.Id);

		}

		/// <summary>
		/// Shows popup for the specified feature layer at the specified location
		/// if the specified feature layer visible at that location
		/// or closes the popup if no feature layer was found.
		/// </summary>
		/// <param name="feature">the feature.</param>
		/// <param name="dataSource">the data source.</param>
		internal async void ShowFeaturePopup(DataSource dataSource, Graphic feature)
		{
			// Any running geometry query is cancelled first, so that its result cannot replace the
			// popup requested here.
			if (base.IsQuerying)
				MapGeometryResult.QueryCancelTokenSource.Cancel();

			var popupResult = await MapPopupHelper.ShowFeaturePopupAsync(dataSource, feature);
			if (popupResult != null)
			{
				FeaturePopupResult = popupResult;
				// When the feature's data source keeps no popup info, the popup is anchored at the
				// last click location rather than at the feature's geometry. The geometry may not be
				// a point.
				PopupMapLocation = dataSource.PopupInfo == null ? OperationViewModel.Instance.LastClickLocation : feature.Geometry as MapPoint;
			}
		}

		/// <summary>
		/// Shows popup for the visible layer at the specified location if such
		/// a layer was found or closes the popup if no layer was found.
		/// </summary>
		/// <param name="mapPoint">the map location.</param>
		internal async void ShowFeaturePopupsAtLocation(MapPoint mapPoint)
		{
			if (base.IsQuerying)
				MapGeometryResult.QueryCancelTokenSource.Cancel();

			var popupResult = await MapPopupHelper.ShowFeaturePopupsAtLocationAsync(mapPoint);
			if (popupResult != null)
			{
				FeaturePopupResult = popupResult;
				PopupMapLocation = mapPoint;
			}
		}

		internal bool SupportsPopups(Layer layer)
		{
			//If the layer is a baselayer, we will not show popups for it either.
			if (WebMap.BaseMap.Layers != null && WebMap.BaseMap.Layers.Any(l => l.Id == layer.ID))
				return false;
			return layer is FeatureLayer || layer is ArcGISDynamicMapServiceLayer || layer is ArcGISTiledMapServiceLayer || layer is ArcGISImageServiceLayer;
		}

		public FeaturePopupResult FeaturePopupResult
		{
			get { return _featurePopupResult; }
			set
			{
				// The popup view model is rebuilt only when the result actually changes. Setting
				// the result to null also clears the popup.
				if (SetProperty(ref _featurePopupResult, value, "FeaturePopupResult"))
					FeaturePopup = value == null ? null : new FeaturePopupViewModel(this);
			}
		}

		public MapPoint PopupMapLocation
		{
			get { return _popupMapLocation; }
			set
			{
				if (SetProperty(ref _popupMapLocation, value, "PopupMapLocation"))
				{
					// PopupLocation is derived from this map point, so bindings to it must be told
					// that it changed.
					NotifyPropertyChanged(() => PopupLocation);
				}
			}
		}

		internal FeatureLayerDataSource FindDataSource(FeatureLayer featureLayer)
		{
			if (!_allFeatureLayerDataSources.ContainsKey(featureLayer))
				return null;
			return _allFeatureLayerDataSources[featureLayer] as FeatureLayerDataSource;
		}

		public int DrawProgress
		{
			get { return _drawProgress; }
			set
			{
				if (SetProperty(ref _drawProgress, value, "DrawProgress"))
				{
					NotifyPropertyChanged(() => IsDrawingProgressBarVisible);
				}
			}
		}

		public bool IsDrawingProgressBarVisible
		{
			// The bar is shown only while drawing is strictly between 0 and 100, and only when
			// ShowDrawProgress is on. Progress at 0 or at 100 hides it.
			get { return _drawProgress > 0 && _drawProgress < 100 && ShowDrawProgress; }
		}

		public bool ShowDrawProgress
		{
			get { return _showDrawProgress; }
			set
			{
				_showDrawProgress = value;
				NotifyPropertyChanged(() => IsDrawingProgressBarVisible);
			}
		}

		public Exception Error
		{
			get { return _error; }
			private set { SetProperty(ref _error, value, "Error"); }
		}

		private void AttachToMapEvents()
		{
			Map.ExtentChanging += Map_ExtentChanging;
			Map.ExtentChanged += Map_ExtentChanged;
			Map.MapGesture += Map_MapGesture;
			Map.MouseLeftButtonDown += Map_MouseLeftButtonDown;
			Map.MouseRightButtonDown += Map_MouseRightButtonDown;
			Map.MouseRightButtonUp += Map_MouseRightButtonUp;
			Map.MouseMove += Map_MouseMove;
			Map.MouseLeftButtonUp += Map_MouseLeftButtonUp;
			Map.Progress += Map_Progress;
		}

		private async void Map_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
            if (base.IsQuerying)
                MapGeometryResult.QueryCancelTokenSource.Cancel();

			if (MapWidget.FeatureActions == null || MapWidget.FeatureActions.Count == 0)
				return; // skip

			// A context menu is shown when the right button was released without dragging, or
			// while drawing is in progress. A right drag with no drawing in progress shows popups
			// at the press point instead.
			if (!_mouseMoved || DrawProgress > 0 || _drawProgress > 0)
			{
				if (DrawProgress > 0 || _drawProgress > 0)
					await Task.Delay(2000); //wait for a few seconds if draw in progress.
				try
				{
					Point cmPosition;
					//If mapservice doens't return attributes when queried, let's use the location the user entered on the map as its location.
					if (_popupMapLocation != null &&
						_popupMapLocation.SpatialReference.WKID == OperationViewModel.Instance.LastClickLocation.SpatialReference.WKID &&
						_popupMapLocation.X == OperationViewModel.Instance.LastClickLocation.X &&
						_popupMapLocation.Y == OperationViewModel.Instance.LastClickLocation.Y) //popup visible at this location
					{
						cmPosition = Map.MapToScreen(_popupMapLocation);
					}
					else //no popup or located at a different location
					{
						cmPosition = _mouseDownPoint;
					}
					MapPoint mapPoint = Map.ScreenToMap(cmPosition);
					// find feature layers at the specified location
					await GetFeatureByContextmenu(mapPoint, cmPosition);
				}
				finally
				{
					// Mouse capture is released even when the feature lookup throws.
					Map.ReleaseMouseCapture();
				}
			}
			else
			{
				DismissContextMenu();
				if (MapWidget.ShowFeaturePopups)
					ShowFeaturePopupsAtLocation(Map.ScreenToMap(_mouseDownPoint));
			}
			_mouseDown = false;
		}

		private void Map_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Right-button tracking is skipped entirely when there are no feature actions. The
			// button-up handler then returns early as well.
			if (MapWidget.FeatureActions == null || MapWidget.FeatureActions.Count == 0)
				return;
			_mouseDown = true;
			_mouseMoved = false;
			_mouseDownPoint = e.GetPosition(Map);
		}

		private void DetachFromMapEvents()
		{
			Map.ExtentChanging -= Map_ExtentChanging;
			Map.ExtentChanged -= Map_ExtentChanged;
			Map.MapGesture -= Map_MapGesture;
			Map.MouseLeftButtonDown -= Map_MouseLeftButtonDown;
			Map.MouseRightButtonDown -= Map_MouseRightButtonDown;
			Map.MouseRightButtonUp -= Map_MouseRightButtonUp;
			Map.MouseMove -= Map_MouseMove;
			Map.MouseLeftButtonUp -= Map_MouseLeftButtonUp;
			Map.Progress -= Map_Progress;

			// remove events handlers from feature layers
			foreach (FeatureLayer layer in Layers.OfType<FeatureLayer>())
			{
				layer.MouseRightButtonDown -= FeatureLayer_MouseRightButtonDown;
			}
		}

		private void FeatureLayer_MouseRightButtonDown(object sender, GraphicMouseButtonEventArgs e)
		{
            ShowFeatureLayerContextMenu(sender as FeatureLayer, e.Graphic, e.GetPosition(Map));
		}

		private void ShowFeatureLayerContextMenu(FeatureLayer featureLayer, Graphic feature, Point pos)
		{
			if (MapWidget.FeatureActions == null || MapWidget.FeatureActions.Count == 0)
				return;
			// No menu is shown for layers outside their visible scale range, or for layers that
			// have no data source in this map.
			if (featureLayer == null || !Map.IsLayerInVisibleScaleRange(featureLayer))
				return;

			var foundDataSource =
				 DataSources.Where(d => d.FeatureLayer == featureLayer).FirstOrDefault();
			if (foundDataSource == null)
				return;

			// The graphic and layer are kept so that the menu's actions, and a later
			// press-and-hold, know which feature is targeted.
			_featureActionGraphic = feature;
			_featureActionFeatureLayer = featureLayer;

			//cast to resource dictionary
			ResourceDictionary dict =
						Application.LoadComponent(new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/MapResources.xaml",
						  UriKind.Relative)) as ResourceDictionary;
			ContextMenu contextMenu = null;

			//look up the contextmenu on this resource dictionary and attach to the vm object.
			if (AppSettings.Current.TouchMode == "true")
				contextMenu = dict["TouchFeatureActionContextMenu"] as ContextMenu;
			else
				contextMenu = dict["FeatureActionContextMenu"] as ContextMenu;

			contextMenu.PlacementTarget = Map;
			// The 2x2 rectangle anchors the menu at the pointer position on the map.
			contextMenu.PlacementRectangle = new Rect(pos, new Size(2, 2));
			contextMenu.IsOpen = true;

			_featureContextMenu = contextMenu;
		}

		private void Map_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (InputHandler != null)
				return;
			_mouseDown = true;
			_mouseMoved = false;
			_mouseDownPoint = e.GetPosition(Map);
		}

		private void Map_MouseMove(object sender, MouseEventArgs e)
		{
			if (InputHandler != null)
				return;
			if (!_mouseDown)
				return;
			var position = e.GetPosition(Map);
			// Any pixel of movement counts as a drag, so a moved click neither selects features
			// nor opens popups.
			if (_mouseDownPoint.X != position.X || _mouseDownPoint.Y != position.Y)
			{
				_mouseMoved = true;
			}
		}

		private void Map_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (InputHandler != null)
				return;
			if (!_mouseDown)
				return;
			_mouseDown = false;
			if (_mouseMoved)
				return;

			// Holding Shift or Ctrl toggles each hit graphic and keeps the current selection.
			// Without them, the selection is replaced by the hit graphics.
			bool isShiftKeyDown = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
			bool isCtrlKeyDown = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
			bool keepExistingSelection = isShiftKeyDown || isCtrlKeyDown;

			var location = Map.ScreenToMap(_mouseDownPoint);
			foreach (var fsds in ProvidedSelectionDataSources.Where(d => d.FeatureLayer != null && d.FeatureLayer.Visible))
			{
				var graphics = FindGraphics(fsds.FeatureLayer, location);
				// This flag stops FeatureLayer_PropertyChanged from pushing an update for every
				// graphic that changes. One update is sent per source after the loop.
				_ignoreSelectionChanged = true;
				if (!keepExistingSelection)
					fsds.FeatureLayer.ClearSelection();
				foreach (Graphic graphic in graphics.Where(g => g != null))
					graphic.Selected = !keepExistingSelection || !graphic.Selected;
				_ignoreSelectionChanged = false;
				OperationViewModel.Instance.UpdateDataSource(fsds);
			}

			if (MapWidget.ShowFeaturePopups)
				ShowFeaturePopupsAtLocation(location);
		}

		private void DismissContextMenu()
		{
			if (_featureContextMenu == null)
				return;
			_featureContextMenu.IsOpen = false;
			_featureContextMenu = null;
		}

		private void Map_MapGesture(object sender, ESRI.ArcGIS.Client.Map.MapGestureEventArgs e)
		{
			if (e.Gesture == GestureType.Tap && InputHandler == null)
			{
				e.Handled = true;
				DismissContextMenu();
				OperationViewModel.Instance.LastClickLocation = e.MapPoint;
				if (MapWidget.ShowFeaturePopups)
					ShowFeaturePopupsAtLocation(e.MapPoint);
			}

			if (e.Gesture == GestureType.PressAndHold && InputHandler == null)
			{
				// A press-and-hold opens the menu only after a preceding Hold found a graphic. The
				// flag is then reset, so each hold opens at most one menu.
				if (_onHoldGestureOccurred)
				{
					if (_featureActionGraphic != null && _featureActionFeatureLayer != null)
					{
						ShowFeatureLayerContextMenu(_featureActionFeatureLayer, _featureActionGraphic, e.GetPosition(Map));
					}
					_onHoldGestureOccurred = false;
				}
			}
			if (e.Gesture == GestureType.Hold && InputHandler == null)
			{
				_mouseDownPoint = e.GetPosition(Map);
				_featureActionFeatureLayer = null;
				_featureActionGraphic = null;
				foreach (FeatureLayer layer in GroupLayerBase.EnumerateLeaves(Layers).OfType<FeatureLayer>())
				{
					// The first feature layer, in leaf order, with a graphic within 40 units of
					// the touch point wins.
					_featureActionGraphic = e.DirectlyOver(40, new List<GraphicsLayer>() { layer }).FirstOrDefault();
					if (_featureActionGraphic != null)
					{
						_featureActionFeatureLayer = layer;
						break;
					}
				}
				if (_featureActionGraphic != null && _featureActionFeatureLayer != null)
				{
					_onHoldGestureOccurred = true;
				}
			}
		}

		#endregion

		#region private methods.
		internal IEnumerable<FeatureLayerDataSource> ProvidedFeatureLayerDataSources
		{
			get { return MapWidget.PersistedDataSources.OfType<FeatureLayerDataSource>(); }
		}

		private IEnumerable<DynamicMapServiceDataSource> ProvidedDynamicFeatureLayerDataSources
		{
			get { return MapWidget.PersistedDataSources.OfType<DynamicMapServiceDataSource>(); }
		}

		public IEnumerable<FeatureSelectionDataSource> ProvidedSelectionDataSources
		{
			get { return MapWidget.PersistedDataSources.OfType<FeatureSelectionDataSource>(); }
		}

		private IEnumerable<FilteredFeatureLayerDataSource> ProvidedFilteredDataSources
		{
			get { return MapWidget.PersistedDataSources.OfType<FilteredFeatureLayerDataSource>(); }
		}

		private void RemoveDataSources()
		{
			if (MapWidget.PersistedDataSources == null)
				return;

			DataSource dataSource;
			// note: must enumerate over a copy
			foreach (var enumeratedLayer in new List<DataSource>(MapWidget.PersistedDataSources))
			{
				dataSource = enumeratedLayer;
				RemoveDataSource(dataSource);
			}
		}

		private void RemoveDataSource(DataSource dataSource)
		{
			var featureLayerDataSource = dataSource as FeatureLayerDataSource;
			if (featureLayerDataSource != null)
			{
				var layer = featureLayerDataSource.FeatureLayer;
				DetachFromFeatureLayer(layer);
				// A removed layer returns to on-demand querying, but only when its layer info has
				// loaded.
				if (layer != null && layer.LayerInfo != null)
					layer.Mode = FeatureLayer.QueryMode.OnDemand;
			}

			// Setting 'selected graphics' changed to false as no graphics will be selected on the map.
			if ((dataSource is FeatureSelectionDataSource) && dataSource.FeatureLayer != null)
				dataSource.FeatureLayer.ClearSelection();

			MapWidget.PersistedDataSources.Remove(dataSource);
			DataSources.Remove(dataSource);
		}

		private void AddDataSource(DataSource dataSource)
		{
			MapWidget.PersistedDataSources.Add(dataSource);
			DataSources.Add(dataSource);
		}

		private void AttachToFeatureLayer(FeatureLayer featureLayer)
		{
			if (featureLayer == null)
				return;
			featureLayer.PropertyChanged += FeatureLayer_PropertyChanged;
		}


		private void DetachFromFeatureLayer(FeatureLayer featureLayer)
		{
			if (featureLayer != null)
				featureLayer.PropertyChanged -= FeatureLayer_PropertyChanged;
		}


		private void FeatureLayer_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var featureLayer = sender as FeatureLayer;
			if (!e.PropertyNameIs(() => featureLayer.SelectedGraphics))
				return;

			// Find selection data source
			var selectionDataSource = GetSelectionDataSource(featureLayer);
			if (selectionDataSource == null)
				return;
			// Z-indices raised for the previous selection are restored before the current selected
			// graphics are raised, so that stale raises do not accumulate.
			if (_zIndexLookup.ContainsKey(featureLayer))
			{
				foreach (var graphic in _zIndexLookup[featureLayer])
					graphic.RestoreZIndex();
			}
			var zIndexHelperList = new List<ZIndexHelper>();
			// Change z-indices of selected graphics
			foreach (Graphic graphic in featureLayer.SelectedGraphics)
			{
				zIndexHelperList.Add(new ZIndexHelper(graphic));
			}
			_zIndexLookup[featureLayer] = zIndexHelperList;
			if (!_ignoreSelectionChanged)
				OperationViewModel.Instance.UpdateDataSource(selectionDataSource);
		}

		private FeatureSelectionDataSource GetSelectionDataSource(FeatureLayer layer)
		{
			return ProvidedSelectionDataSources.FirstOrDefault(dataSource => dataSource.FeatureLayer == layer);
		}

		private void Map_Progress(object sender, ProgressEventArgs e)
		{
			DrawProgress = e.Progress;
		}

		private void Map_ExtentChanging(object sender, ExtentEventArgs e)
		{
			//If we aren't following a feature, and we haven't requested that a map move to the followed feature by clicking the
			//publish button, then set IsCenteringOnFollowedFeature to false. Else the followed feature might not be visible when another
			//feause is followed and the new feature is added to the map.
			if (_mapExtentChangedRequestedByFollowedFeature == false && IsCenteringOnFollowedFeature)
			{
				IsCenteringOnFollowedFeature = false;
			}
			if (FeaturePopupResult != null)
				NotifyPropertyChanged(() => PopupLocation);
			DismissContextMenu();
		}

		private void Map_ExtentChanged(object sender, ExtentEventArgs e)
		{
			// Snapping to levels applies only at scales of 1:50,000,000 or larger.
			Map.SnapToLevels = Map.Scale <= 50000000;
			if (IsCenteringOnFollowedFeature)
				IsCenteringOnFollowedFeature = IsFollowedFeatureCenteredOnMap;

			foreach (var d in ProvidedFeatureLayerDataSources)
			{
				if (d.FeatureLayer != null)
					d.FeatureLayer.MaxAllowableOffset = Map.Resolution;
				OperationViewModel.Instance.UpdateDataSource(d);
			}

			_mapExtentChangedRequestedByFollowedFeature = false;
		}

		public Point PopupLocation
		{
			get
			{
				if (_popupMapLocation == null)
					return new Point(0, 0);
				var result = Map.MapToScreen(_popupMapLocation);
				// round, otherwise popup will be rendered with 1 pixel misalignment -> blurry
				return new Point(Math.Round(result.X), Math.Round(result.Y));
			}
		}


		#endregion

		#region static members
		/// <summary>
		/// Tries to find the <see cref="MapWidgetViewModel"/> instance
		/// for the provided <see cref="DataSource"/>.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		/// <returns><see cref="MapWidgetViewModel"/> or <c>null</c> if not found.</returns>
		public static MapWidgetViewModel Find(DataSource dataSource)
		{
			while (dataSource != null)
			{
				var layerDataSource = dataSource as FeatureLayerDataSource;
				if (layerDataSource != null)
					return OperationViewModel.Instance.FindWidget(layerDataSource.MapId) as MapWidgetViewModel;

				// Walks up the parent chain through wrapper source types until a feature layer
				// source names its map. Any other type ends the search with null.
				if (dataSource is FeatureSelectionDataSource || dataSource is FilteredFeatureLayerDataSource
				 || dataSource is QueryWidgetDataSource || dataSource is WidgetDataSource)
					dataSource = dataSource.ParentDataSource;
				else dataSource = null;
			}
			return null;
		}

		#endregion

		#region IMapScreen members

		public InputHandlers.InputHandler InputHandler
		{
			get { return _inputHandler; }
			set
			{
				// The old handler is detached before the new one is stored and attached, so only
				// one handler is attached to this screen at a time.
				if (_inputHandler != null)
					_inputHandler.Detach(this);
				SetProperty(ref _inputHandler, value, "InputHandler");
				if (_inputHandler != null)
					_inputHandler.Attach(this);
			}
		}

		private IEnumerable<Graphic> FindGraphics(GraphicsLayer layer, Envelope extent)
		{
			var lowerLeft = Map.MapToScreen(new MapPoint(extent.XMin, extent.YMin));
			var upperRight = Map.MapToScreen(new MapPoint(extent.XMax, extent.YMax));

			// The corners are moved from map control coordinates into the host's coordinates,
			// which is what FindGraphicsInHostCoordinates expects.
			GeneralTransform transform = TransformToParent();

			Rect lowerLeftUpperRight = new Rect(transform.Transform(lowerLeft), transform.Transform(upperRight));
			List<Graphic> graphics = new List<Graphic>();
			graphics.AddRange(layer.FindGraphicsInHostCoordinates(lowerLeftUpperRight, int.MaxValue));
			return graphics;
		}

		private async Task<IEnumerable<Graphic>> FindGraphics(DataSource datasource, Geometry geometry, CancellationToken cancellationToken)
		{
			var graphics = new List<Graphic>();

			// null when a layer is loaded from a .axl
			if (datasource.FeatureLayer == null)
				return graphics;
			var graphicLayer = datasource.FeatureLayer;
			try
			{
				IList<Graphic> result = await graphicLayer.FindGraphicsAsync(geometry, cancellationToken);

				graphics.AddRange(result);
			}
			catch (OperationCanceledException ocex)
			{
				// Cancellation is passed on to the caller. Other failures are logged and produce
				// an empty result.
				throw ocex;
			}
			catch (Exception ex)
			{
				new Exception("Unexpected error in MapWidgetViewModel.FindGraphics", ex).Log();
			}

			return graphics;
		}


		#endregion

	}
}
