/*
 * Adds feature lookup, selection, following a feature, toolbar switching, web map repair, feature
 * actions, print capture and timed layer refresh to the map view model. Graphics are found by
 * running a query on a data source, by hit-testing a map point in window coordinates, or by
 * matching an already known graphic. Following keeps FollowedFeature, FollowedFeatureLayer and a
 * centering flag in step: stopping clears all three, while suspending and resuming only toggle
 * centering. Timed refresh does nothing until PreparePerLayerIntervals builds the interval
 * helpers, and ClearPerLayerIntervals switches it off again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.AppCore.Mapping;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Query;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.Client.Projection;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.Client.Toolkit.DataSources;
using ESRI.ArcGIS.Client.WebMap;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using System.Threading;
using Geometry = ESRI.ArcGIS.Client.Geometry.Geometry;
namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    using Query = ESRI.ArcGIS.Client.Tasks.Query;
    internal partial class MapWidgetViewModel : WidgetViewModel, IMapScreen
    {
        /// <summary>
        /// Runs the query through the data source with the caller's cancellation token and returns
        /// its features. The result is an empty list, never null, when the source has no feature
        /// layer, the query is null, or the result or its feature list is null.
        /// </summary>
        private async Task<IEnumerable<Graphic>> FindGraphics(DataSource datasource, Query query, CancellationToken cancellationToken)
        {
            List<Graphic> graphics = new List<Graphic>();

            if (datasource.FeatureLayer != null)
            {
                FeatureSet featureSet = null;
                if (query != null)
                {
                    featureSet = await datasource.ExecuteQuery(query, cancellationToken);
                }

                if (featureSet != null && featureSet.Features != null)
                {
                    graphics.AddRange(featureSet.Features);
                }
            }
            return graphics;
        }

        /// <summary>
        /// Hit-tests the layer at a map point: the point goes from map to screen coordinates
        /// relative to the Map control, then into the ancestor's coordinate space from
        /// TransformToParent, which is the space FindGraphicsInHostCoordinates is given.
        /// </summary>
        internal IEnumerable<Graphic> FindGraphics(GraphicsLayer layer, MapPoint point)
        {
            var mapToScreen = Map.MapToScreen(point);
            var layerToParent = TransformToParent();
            var layerPoint = layerToParent.Transform(mapToScreen);
            var graphics = new List<Graphic>();

            graphics.AddRange(layer.FindGraphicsInHostCoordinates(layerPoint, int.MaxValue));

            return graphics;
        }

        /// <summary>
        /// Chooses the visual that host coordinates are measured against. This is the window
        /// holding the Map, except in the application's main window, where the window's Content is
        /// used instead.
        /// </summary>
        private GeneralTransform TransformToParent()
        {
            var ancestor = Window.GetWindow(Map);
            Visual visualAncestor = ancestor;
            if (ancestor == Application.Current.MainWindow)
            {
                visualAncestor = ancestor.Content as Visual;
            }
            var layerToParent = Map.TransformToVisual(visualAncestor);
            return layerToParent;
        }

        /// <summary>
        /// Scans from the top of the layer list downward and returns the position just above the
        /// highest layer whose ID matches a web map operational layer, or 0 if none match. Example:
        /// with [basemap, op1, sketch] and only op1 matching, i = 1 matches and 2 is returned.
        /// </summary>
        private int GetReferenceIndex(IList<Layer> layers)
        {
            for (var i = layers.Count - 1; i >= 0; i--)
                if (WebMap.OperationalLayers.Any(layer => layer.Id.Equals(layers[i].ID)))
                    return i + 1;
            return 0;
        }

        /// <summary>
        /// True only when the layer is the followed layer, centering is on (which also needs a
        /// followed feature), and the object IDs match. The object ID attributes must hold boxed
        /// ints for the casts to succeed.
        /// </summary>
        private bool SkipFollowedFeature(FeatureLayer featureLayer, Graphic newGraphic)
        {
            var feature = FollowedFeature;
            if (featureLayer != FollowedFeatureLayer || !IsCenteringOnFollowedFeature)
                return false;
            var objectIdFieldName = featureLayer.LayerInfo.ObjectIdField;
            return ((int)newGraphic.Attributes[objectIdFieldName] == (int)feature.Attributes[objectIdFieldName]);
        }

        /// <summary>
        /// Expects FollowedFeature to be set. It looks up the refreshed copy of the followed
        /// feature in the layer by object ID and returns false if the copy is gone. Otherwise it
        /// moves the followed feature's own geometry to the new point and pans to it.
        /// </summary>
        private async Task<bool> UpdateMapExtentOnFollowedFeatureUpdate(FeatureLayerDataSource dataSource)
        {
            var feature = FollowedFeature;
            var slayer = dataSource.FeatureLayer;
            var objectIdFieldName = slayer.LayerInfo.ObjectIdField;
            var graphic = slayer.Graphics.FirstOrDefault(g => (int) g.Attributes[objectIdFieldName] == (int) feature.Attributes[objectIdFieldName]);
            if (graphic == null)
                return false;

            UpdateMapPoint(feature, graphic.Geometry as MapPoint);
            PanToFollowedFeature();
            return true;
        }

        /// <summary>
        /// Handles three cases: with no current geometry the new point is assigned, a null new
        /// point clears the geometry, and otherwise the existing MapPoint is moved in place, so any
        /// holder of that same point object sees the new X and Y. A non-point current geometry
        /// makes the cast yield null.
        /// </summary>
        private void UpdateMapPoint(Graphic graphic, MapPoint newPoint)
        {
            if (graphic.Geometry == null)
            {
                graphic.Geometry = newPoint;
                return;
            }

            if (newPoint == null)
            {
                graphic.Geometry = null;
                return;
            }

            var point = graphic.Geometry as MapPoint;
            point.MoveTo(newPoint.X, newPoint.Y);
        }

        /// <summary>
        /// Tries three times, from cheapest to costliest. First it matches loaded graphics by the
        /// string form of their geometry. Next it calls Update and matches again. Last it waits one
        /// second, updates again, and queries the service URL by object ID; for field OBJECTID and
        /// id 42 the clause is "OBJECTID=42". It returns the first hit or null.
        /// </summary>
        public async Task<Graphic> FindGraphic(FeatureLayer featureLayer, Graphic graphic)
        {
            var retVal = featureLayer.Graphics.FirstOrDefault(graph =>
                string.Equals(graph.Geometry.ToString(), graphic.Geometry.ToString()));

            if (retVal == null)
            {
                featureLayer.Update();
                retVal = featureLayer.Graphics.FirstOrDefault(graph =>
                    string.Equals(graph.Geometry.ToString(), graphic.Geometry.ToString()));
            }

            if (retVal == null)
            {
                var field = featureLayer.LayerInfo.ObjectIdField;
                await Task.Delay(1000);
                featureLayer.Update();
                int oid = (int)graphic.Attributes[field];
                QueryTask task = new QueryTask(featureLayer.Url);
                Query q = task.CreateValidDefaultQuery();
                q.Where = field + "=" + oid;
                var result = await task.ExecuteTaskAsync(q);
                retVal = result.FeatureSet.Features.FirstOrDefault();
            }
            return retVal;
        }

        public MapToolbarViewModel DefaultToolbar { get; private set; }

        public IScreen Toolbar
        {
            get { return _toolbar; }
            // The old toolbar is deactivated before it is replaced, and the new one activated
            // after. Both steps happen only once the view model is initialized. Assigning null
            // falls back to DefaultToolbar.
            set
            {
                if (_toolbar != null && IsInitialized)
                {
                    _toolbar.Deactivate();
                }
                if (value == null)
                {
                    SetProperty(ref _toolbar, DefaultToolbar, "Toolbar");
                }
                else
                {
                    SetProperty(ref _toolbar, value, "Toolbar");
                }
                if (_toolbar != null && IsInitialized)
                {
                    _toolbar.Activate();
                }
            }
        }

        public bool ShowToolbar
        {
            get { return _showToolbar; }
            set { SetProperty(ref _showToolbar, value, "ShowToolbar"); }
        }

        public MapStatusBarViewModel StatusBar { get; private set; }

        public bool ShowStatusBar
        {
            get { return _showStatusBar; }
            set { SetProperty(ref _showStatusBar, value, "ShowStatusBar"); }
        }

        /// <summary>
        /// For each visible selection data source, the matching graphics are selected, either
        /// replacing the current selection or, with clearSelection false, adding to it.
        /// _ignoreSelectionChanged is raised only during the programmatic changes and lowered
        /// before UpdateDataSource runs once for that source.
        /// </summary>
        public void SelectGraphics(Envelope extent, bool clearSelection = true)
        {
            foreach (var dataSource in ProvidedSelectionDataSources.Where(d => d.FeatureLayer != null && d.FeatureLayer.Visible))
            {
                IEnumerable<Graphic> graphics = FindGraphics((GraphicsLayer) dataSource.FeatureLayer, extent);
                _ignoreSelectionChanged = true;
                if (clearSelection) dataSource.FeatureLayer.ClearSelection();
                foreach (var graphic in graphics.Where(g => g != null))
                {
                    graphic.Select();
                }
                _ignoreSelectionChanged = false;
                OperationViewModel.Instance.UpdateDataSource(dataSource);
            }
        }

        /// <summary>
        /// Unlike SelectGraphics, this also clears layers that are not visible, wrapping each clear
        /// in the same _ignoreSelectionChanged guard.
        /// </summary>
        public void ClearSelection()
        {
            foreach (var dataSource in ProvidedSelectionDataSources.Where(d => d.FeatureLayer != null))
            {
                _ignoreSelectionChanged = true;
                dataSource.FeatureLayer.ClearSelection();
                _ignoreSelectionChanged = false;
                OperationViewModel.Instance.UpdateDataSource(dataSource);
            }
        }

        public Graphic FollowedFeature
        {
            get { return _followedFeature; }
            private set { SetProperty(ref _followedFeature, value, "FollowedFeature"); }
        }

        public FeatureLayer FollowedFeatureLayer
        {
            get { return _followedFeatureLayer; }
            private set { SetProperty(ref _followedFeatureLayer, value, "FollowedFeatureLayer"); }
        }

        public bool IsCenteringOnFollowedFeature
        {
            // Reads as false whenever no feature is followed, whatever the stored flag holds.
            get { return _isCenteringOnFollowedFeature && FollowedFeature != null; }
            private set { SetProperty(ref _isCenteringOnFollowedFeature, value, "IsCenteringOnFollowedFeature"); }
        }

        private GraphicsLayer FollowedFeatureFeedbackGraphicLayer
        {
            // Reading this property has a side effect: when no layer with the feedback ID exists,
            // MappingUtils creates one on the map first.
            get
            {
                var mapLayerCollection = Map.Layers;
                if (mapLayerCollection[FollowedFeatureFeedbackGraphicLayerId] == null)
                {
                    MappingUtils.CreateFeedbackLayer(Map, FollowedFeatureFeedbackGraphicLayerId);
                }
                return mapLayerCollection[FollowedFeatureFeedbackGraphicLayerId] as GraphicsLayer;
            }
        }
        /// <summary>
        /// Walks up the ParentDataSource chain, skipping the starting source itself, and returns
        /// the nearest ancestor that is a DynamicMapServiceDataSource, or null when the chain ends
        /// without one.
        /// </summary>
        private DynamicMapServiceDataSource GetParentDynamicMapServiceDataSource(DataSource dataSource)
        {
            var parentDataSource = dataSource.ParentDataSource;
            while (parentDataSource != null)
            {
                if (parentDataSource is DynamicMapServiceDataSource)
                {
                    return parentDataSource as DynamicMapServiceDataSource;
                }
                parentDataSource = parentDataSource.ParentDataSource;
            }
            return null;
        }

        /// <summary>
        /// Does nothing when nothing is followed. Reading the feedback layer property inside Remove
        /// creates that layer first if it is missing, and then removes it. Centering is switched
        /// off before the feature and layer are cleared.
        /// </summary>
        internal void StopFollowingFeature()
        {
            if (FollowedFeature == null) return;
            IsCenteringOnFollowedFeature = false;
            Map.Layers.Remove(FollowedFeatureFeedbackGraphicLayer);
            FollowedFeature = null;
            FollowedFeatureLayer = null;
        }

        /// <summary>
        /// PanToFollowedFeature always returns true, so this returns true whenever a feature is
        /// followed. It pans only when the map is not already centered on the feature.
        /// </summary>
        internal bool ResumeFollowingFeature()
        {
            if (FollowedFeature == null) return false;
            IsCenteringOnFollowedFeature = true;
            return IsFollowedFeatureCenteredOnMap || PanToFollowedFeature();
        }

        /// <summary>
        /// Keeps the feature and its layer, so ResumeFollowingFeature can pick up again.
        /// </summary>
        internal void SuspendFollowingFeature()
        {
            if (FollowedFeature == null) return;
            IsCenteringOnFollowedFeature = false;
        }

        /// <summary>
        /// The tolerance is five pixels converted to map units. Example: resolution 2 gives
        /// tolerance 10, so for a feature centered at (100, 200) the map center must lie strictly
        /// inside 90..110 by 190..210.
        /// </summary>
        private bool IsFollowedFeatureCenteredOnMap
        {
            get
            {
                if (FollowedFeature == null) return false;

                var followedFeatureCenter = FollowedFeature.Geometry.Extent.GetCenter();
                var tolerance = 5*Map.Resolution;
                var xMin = followedFeatureCenter.X - tolerance;
                var xMax = followedFeatureCenter.X + tolerance;
                var yMin = followedFeatureCenter.Y - tolerance;
                var yMax = followedFeatureCenter.Y + tolerance;

                var mapCenter = Map.Extent.GetCenter();

                return (mapCenter.X > xMin && mapCenter.X < xMax && mapCenter.Y > yMin && mapCenter.Y < yMax);
            }
        }

        /// <summary>
        /// The flag is raised before PanTo starts the extent change it marks. The return value is
        /// always true, which lets it close the || chain in ResumeFollowingFeature.
        /// </summary>
        private bool PanToFollowedFeature()
        {
            _mapExtentChangedRequestedByFollowedFeature = true;
            Map.PanTo(FollowedFeature.Geometry.Extent.GetCenter());
            return true;
        }

        public bool IsBroken
        {
            // Counts only broken feature layer sources that come from a web map layer.
            get { return ProvidedFeatureLayerDataSources.Any(d => d.IsBroken && d.WebmapLayer != null); }
        }

        [DebuggerStepThrough]
        public async void Repair()
        {
            // The finally block clears IsBusy even if a repair throws.
            try
            {
                BusyContent = Properties.Resources.RepairWebMap;
                IsBusy = true;
                // Both repairs are awaited in turn. The notice appears only when neither found
                // anything to repair; it shows as the widget's error, so the user is not stopped.
                var uninitializedExist = await RepairUninitializedFeatureLayerDataSources();
                var brokenExist = await RepairBrokenFeatureLayerDataSources();
                if (!uninitializedExist & !brokenExist)
                {
                    Error = new Exception(Properties.Resources.ResolveLayerProblemsNotRepairable);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        public List<FeatureActionViewModel> FeatureActions { get; private set; }

        /// <summary>
        /// The target is the first data source whose feature layer is the one the action was raised
        /// on. The action is handed a one-element array holding the stored graphic.
        /// </summary>
        public bool CanExecuteAction(FeatureActionViewModel featureAction)
        {
            var dataSource = FindFeatureActionTarget();
            if(dataSource == null)
                return false;
            return featureAction.CanExecute(dataSource, new []{_featureActionGraphic});
        }

        /// <summary>
        /// Looks up the target the same way as CanExecuteAction and passes it along without
        /// checking it.
        /// </summary>
        public void ExecuteAction(FeatureActionViewModel featureAction)
        {
            var dataSource = FindFeatureActionTarget();
            featureAction.Execute(dataSource, new[] {_featureActionGraphic});
        }
  
        /// <summary>
        /// A feature actions change rebuilds the list. A basemap change starts ChangeBasemap and
        /// hands its task to CheckErrors instead of awaiting it.
        /// </summary>
        private void Widget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyNameIs(() => MapWidget.FeatureActions))
            {
                FindFeatureActions();
            }
            else if (e.PropertyNameIs(() => MapWidget.Basemap))
            {
                ChangeBasemap(MapWidget.Basemap).CheckErrors();
            }
        }

        private void FindFeatureActions()
        {
            FeatureActions = Util.FindFeatureActions(MapWidget.FeatureActions);
        }

        private DataSource FindFeatureActionTarget()
        {
            return DataSources.FirstOrDefault(dataSource => dataSource.FeatureLayer == _featureActionFeatureLayer);
        }

        public void SetPrintElement(UIElement element)
        {
            _printElement = element;
        }

        /// <summary>
        /// With no print element, an all-black 1-bit image of the requested size is returned; for
        /// width 10 the stride is (10 + 7) / 8 = 2 bytes per row.
        /// </summary>
        public BitmapSource CaptureScreen(int width, int height)
        {
            if (_printElement == null)
            {
                var stride = (width + 7) / 8; //stride = WidthOfPixel * sizeOfPixelInBytes (1 bit per pixel in BlackWhite PixelFormat, rounded up to whole bytes)
                var pixels = new byte[height * stride];//initialise Pixels as black (0)
                return BitmapSource.Create(width, height, 96, 96, PixelFormats.BlackWhite, BitmapPalettes.BlackAndWhite, pixels, stride);
            }

            // At 96 DPI one device-independent unit equals one pixel. The VisualBrush paints the
            // element into a rectangle of the requested size, stretching it to fill by the brush's
            // default.
            var bmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Default);
            var dv = new DrawingVisual();
            using (var dc = dv.RenderOpen())
            {
                var vb = new VisualBrush(_printElement);
                dc.DrawRectangle(vb, null, new Rect(new Point(), new Size(width, height)));
            }

            bmp.Render(dv);
            return bmp;
        }

        /// <summary>
        /// Gathers refresh intervals in whole seconds for leaf layers that have a web map entry.
        /// For example, 90.4 s rounds to 90, while 0.3 s rounds to 0 and is dropped. Duplicate
        /// values are kept.
        /// </summary>
        internal IList<int> FindPerLayerIntervals()
        {
            List<int> intervals = new List<int>();
            
            foreach (var layer in GroupLayerBase.EnumerateLeaves(this.Map.Layers))
            {
                var webmapLayer = WebMap.FindLayer(layer.ID);
                if (webmapLayer != null)
                {
                    if (webmapLayer.RefreshInterval != null)
                    {
                        var refreshInterval = (int)Math.Round(webmapLayer.RefreshInterval.Value.TotalSeconds);
                        if (refreshInterval != 0)
                            intervals.Add(refreshInterval);
                    }
                }
            }
            return intervals;
        }

        /// <summary>
        /// Replaces any earlier helper list. Each leaf layer with a non-zero rounded interval gets
        /// a helper, and so does each dynamic feature layer data source. The caller's seconds value
        /// is passed to every helper along with that helper's own interval.
        /// </summary>
        internal void PreparePerLayerIntervals(int seconds)
        {
            IntervalHelpers = new List<IntervalHelper>();
            
            foreach (var layer in GroupLayerBase.EnumerateLeaves(this.Map.Layers))
            {
                var webmapLayer = WebMap.FindLayer(layer.ID);
                if (webmapLayer != null 
                    && webmapLayer.RefreshInterval != null)
                {
                    var refreshInterval = (int)Math.Round(webmapLayer.RefreshInterval.Value.TotalSeconds);
                    if (refreshInterval != 0)
                    {
                        IntervalHelpers.Add(new IntervalHelper(seconds, layer, refreshInterval));
                    }
                }
            }

            foreach(var dataSource in ProvidedDynamicFeatureLayerDataSources)
            {
                if(dataSource.WebmapLayer != null
                   && dataSource.WebmapLayer.RefreshInterval != null)
                {
                    var refreshInterval = (int)Math.Round(dataSource.WebmapLayer.RefreshInterval.Value.TotalSeconds);
                    if (refreshInterval != 0)
                    {
                        IntervalHelpers.Add(new IntervalHelper(seconds, dataSource.FeatureLayer, refreshInterval));
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once until intervals are prepared or after they are cleared. Each tick
        /// advances every helper and refreshes only those that report CanUpdate, resetting them
        /// afterwards.
        /// </summary>
        internal void RefreshLayersTimerTick()
        {
            if (IntervalHelpers == null)
                return;
            

            foreach (var intervalHelper in IntervalHelpers)
            {
                intervalHelper.OnSystemInterval();
                if (intervalHelper.CanUpdate)
                {
                    // FeatureLayer derives from GraphicsLayer, so it has to be tested before the
                    // GraphicsLayer branch to take the data source path.
                    if (intervalHelper.Layer is FeatureLayer)
                    {
                        var updatedDataSource = false;
                        var featureLayer = intervalHelper.Layer as FeatureLayer;
                        // Every persisted data source bound to this layer is updated through
                        // OperationViewModel. The layer is updated directly only when no such
                        // source exists.
                        foreach (var dataSource in MapWidget.PersistedDataSources)
                        {
                            if (dataSource.FeatureLayer == featureLayer)
                            {
                                OperationViewModel.Instance.UpdateDataSource(dataSource);
                                updatedDataSource = true;
                            }
                        }
                        if (!updatedDataSource)
                        {
                            featureLayer.Update();
                        }
                    }
                    else if (intervalHelper.Layer is TiledLayer)
                    {
                        (intervalHelper.Layer as TiledLayer).Refresh();
                    }
                    else if (intervalHelper.Layer is DynamicLayer)
                    {
                        (intervalHelper.Layer as DynamicLayer).Refresh();
                    }
                    else if (intervalHelper.Layer is GeoRssLayer)
                    {
                        (intervalHelper.Layer as GeoRssLayer).Update();
                    }
                    else if (intervalHelper.Layer is GraphicsLayer)
                    {
                        (intervalHelper.Layer as GraphicsLayer).Refresh();
                    }
                    intervalHelper.Reset();
                }
            }
        }

        /// <summary>
        /// Collects distinct dynamic layers for auto-updating sources that have a web map layer, so
        /// a layer is refreshed once per tick even when several sources share it. For example,
        /// three sublayer sources of one map service lead to a single Refresh.
        /// </summary>
        internal void RefreshDynamicMapLayersTimerTick(IList<DataSource> datasources)
        {
            var layers = new List<DynamicLayer>();
            foreach (var datasource in datasources)
            {
                if (datasource.AutoUpdate && datasource.WebmapLayer != null)
                {
                    var chosenDynamicLayer = Map.FindLayer(datasource.WebmapLayer.Id) as DynamicLayer;
                    if (chosenDynamicLayer != null && !layers.Contains(chosenDynamicLayer))
                    {
                        layers.Add(chosenDynamicLayer);
                    }
                }
            }

            foreach (var layer in layers)
            {
                layer.Refresh();
            }
        }

        /// <summary>
        /// With the list null, RefreshLayersTimerTick returns without refreshing anything.
        /// </summary>
        internal void ClearPerLayerIntervals()
        {
            IntervalHelpers = null;
        }
    }
}
