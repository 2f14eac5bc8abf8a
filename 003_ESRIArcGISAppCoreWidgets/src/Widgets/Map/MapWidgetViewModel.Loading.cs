/*
 * Loads the map widget's web map and binds its layers to data sources. MapLoaded awaits
 * LoadWebMap, which fetches the web map through WebmapHelper. On an error it marks the provided
 * sources broken, still publishes the persisted ones and sets IsInitialized. On success Activate
 * stores Map and WebMap and applies or checks the basemap. It then matches provided sources to map
 * layers through web map layer ids and creates sources for the remaining feature layers. Last, it
 * links selection and filtered sources to their parents, publishes the persisted sources and
 * activates the toolbar.
 */
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Webmap;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.Client.Toolkit.DataSources;
using ESRI.ArcGIS.Client.WebMap;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    internal partial class MapWidgetViewModel : WidgetViewModel, IMapScreen
    {
        /// <summary>
        /// Read once for the type; a missing key yields null, which is not "false", so accelerated
        /// display is on unless the setting is "false" in any letter case.
        /// </summary>
        private static bool _useAcceleratedDisplay = !string.Equals(ConfigurationManager.AppSettings["useAcceleratedDisplay"], "false", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Lifts a graphic to int.MaxValue on construction and remembers its earlier z-index, which
        /// RestoreZIndex puts back; each call of RestoreZIndex sets that same saved value.
        /// </summary>
        private class ZIndexHelper
        {
            private Graphic _graphic;
            private int _previousZIndex;
            public ZIndexHelper(Graphic graphic)
            {
                _graphic = graphic;
                _previousZIndex = _graphic.GetZIndex();
                _graphic.SetZIndex(int.MaxValue);
            }
            public void RestoreZIndex()
            {
                _graphic.SetZIndex(_previousZIndex);
            }
        }

        /// <summary>
        /// As an async void handler it returns to the event source at the first incomplete await,
        /// so the raiser cannot wait for loading to finish.
        /// </summary>
        internal async void MapLoaded(object sender, RoutedEventArgs e)
        {
            await LoadWebMap();
        }

        // Loads the widget's web map when the widget has no map yet.
        private async Task LoadWebMap()
        {
            // Map is set only inside Activate, so a later Loaded event after a successful load
            // does nothing here.
            if (Map == null)
            {
                WebmapHelper.WebmapResult result = await WebmapHelper.GetWebmap(MapWidget.MapId);
                if (result.Error != null)
                {
                    Error = result.Error;
                    foreach (FeatureLayerDataSource d in ProvidedFeatureLayerDataSources)
                        d.IsBroken = true;
                    foreach (FilteredFeatureLayerDataSource d in ProvidedFilteredDataSources)
                        d.IsBroken = true;
                    foreach (FeatureSelectionDataSource d in ProvidedSelectionDataSources)
                        d.IsBroken = true;
                    // On failure the persisted sources are still published and IsInitialized is
                    // still set, so the widget reaches the initialized state with no map.
                    foreach (DataSource dataSource in MapWidget.PersistedDataSources)
                        DataSources.Add(dataSource);
                    IsInitialized = true;
                    return;
                }

                MoveWebMapIntoAcceleratedDisplayLayer(result);
                await Activate(result.Map, result.Webmap);
            }
        }

        private async Task Activate(ESRI.ArcGIS.Client.Map map, ESRI.ArcGIS.Client.WebMap.WebMap webmap)
        {
            Map = map;
            WebMap = webmap;
            // The basemap chosen for the widget, kept with the view, is shown on the map it opens.
            if (MapWidget.TurnOffBasemap)
                ApplicationProperties.TurnOffBasemap = true;
            if (MapWidget.TurnOffBasemap || MapWidget.Basemap != null)
                ChangeBasemap(MapWidget.Basemap).CheckErrors();
            else
                ValidateBasemap();

            // Every not-yet-initialized feature layer initializes concurrently, and all must
            // finish before any source binds to them; a faulted task makes this await throw.
            await Task.WhenAll(Map.Layers.EnumerateLeaves().OfType<FeatureLayer>().Where(fl => !fl.IsInitialized).Select(fl => fl.InitializeLayer(false)));
            foreach (DynamicMapServiceDataSource dynamicFeatureSource in ProvidedDynamicFeatureLayerDataSources)
            {
                WebMapLayer wl = this.WebMap.FindLayer(dynamicFeatureSource.LayerId);
                // A layer id missing from the web map marks the source broken, but an id whose map
                // layer is not a dynamic service layer is skipped without marking it.
                if (wl == null)
                {
                    dynamicFeatureSource.IsBroken = true;
                    continue;
                }
                ArcGISDynamicMapServiceLayer dynamicLayer = this.Map.FindLayer(wl.Id) as ArcGISDynamicMapServiceLayer;
                if (dynamicLayer == null)
                    continue;

                await dynamicFeatureSource.Initialize(dynamicLayer, wl);
                // Keyed by the FeatureLayer the source made during Initialize; Add throws if that
                // layer is already a key.
                _allFeatureLayerDataSources.Add(dynamicFeatureSource.FeatureLayer, dynamicFeatureSource);
                OperationViewModel.Instance.UpdateDataSource(dynamicFeatureSource);
            }

            foreach (FeatureLayerDataSource dataSource in ProvidedFeatureLayerDataSources)
            {
                WebMapLayer wl = this.WebMap.FindLayer(dataSource.LayerId);
                if (wl == null)
                {
                    dataSource.IsBroken = true;
                    continue;
                }

                FeatureLayer layer = this.Map.FindLayer(wl.Id) as FeatureLayer;
                ArcGISDynamicMapServiceLayer dynamicLayer = this.Map.FindLayer(wl.Id) as ArcGISDynamicMapServiceLayer;
                // Dynamic service layers were handled by the loop above, so a plain feature source
                // pointing at one is left alone.
                if (dynamicLayer != null)
                    continue;

                // With no layer or no URL the source is still initialized from the web map entry,
                // then marked broken and not added to the dictionary.
                if (layer == null || string.IsNullOrEmpty(layer.Url))
                {
                    await dataSource.Initialize(null, wl, 0);
                    dataSource.IsBroken = true;
                    continue;
                }
                await dataSource.Initialize(layer, wl,0);
                _allFeatureLayerDataSources.Add(layer, dataSource);
            }

            // Runs after the provided sources are registered, so FindDataSource lets it skip
            // layers that already have one.
            await CreateNonProvidedFeatureLayerDataSources();

            SetupDefaultFeatureLayerProperties(Layers);
            SetMapTips(Layers);
            UpdateFeatureLayerProperties(ProvidedFeatureLayerDataSources);
            // Parents are looked up among all the provided feature layer sources, broken ones
            // included, and the map-made ones, whose ids stay the same at every load.
            var featureLayerDataSources = ProvidedFeatureLayerDataSources.Union(_allFeatureLayerDataSources.Values.OfType<FeatureLayerDataSource>()).ToList();
            // Each of them has its selection source, kept with the widget.
            foreach (var dataSource in featureLayerDataSources.Where(d => !ProvidedSelectionDataSources.Any(s => s.ParentDataSourceId == d.Id)))
                MapWidget.PersistedDataSources.Add(new FeatureSelectionDataSource { ParentDataSourceId = dataSource.Id });
            LinkSelectionDataSourcesToParents(featureLayerDataSources);
            LinkFilteredDataSourcesToParents(featureLayerDataSources);
            AttachToMapEvents();
            // Persisted data sources are added only after all feature layer sources exist and are
            // linked; a selection source left without its parent stays saved but is not offered.
            foreach (DataSource dataSource in MapWidget.PersistedDataSources.Where(d => !(d is FeatureSelectionDataSource) || d.ParentDataSource != null))
                DataSources.Add(dataSource);
            // Set only after the data sources are published; the toolbar is activated last.
            IsInitialized = true;
            if (Toolbar != null)
            {
                Toolbar.Activate();
            }
        }

        /// <summary>
        /// Walks leaf feature layers one at a time and creates a source only for a layer that has
        /// none yet and has a web map entry. The indexer assignment replaces any earlier entry for
        /// the same layer instead of throwing.
        /// </summary>
        async Task CreateNonProvidedFeatureLayerDataSources()
        {
            foreach (FeatureLayer layer in Map.Layers.EnumerateLeaves().OfType<FeatureLayer>())
            {
                if (FindDataSource(layer) != null)
                    continue;
                WebMapLayer webMapLayer = WebMap.FindLayer(layer);
                if (webMapLayer == null)
                    continue;
                FeatureLayerDataSource ds = await CreateFeatureLayerDataSource(webMapLayer, layer, false);
                _allFeatureLayerDataSources[layer] = ds;
            }
        }

        /// <summary>
        /// Activate calls this without awaiting it, so activation goes on while the portal searches
        /// run. It returns early if the basemap is turned off, there is no portal, the portal has a
        /// Bing key, or a layer is already a basemap.
        /// </summary>
        async void ValidateBasemap()
        {
            // if the user has explicitly turned off base map -- we don't want to try to pick 
            // a base map for them
            if (ApplicationProperties.TurnOffBasemap ?? false) return;
            if (AppCore.Infrastructure.Portal.Instance == null || !string.IsNullOrEmpty(AppCore.Infrastructure.Portal.Instance.ArcGISPortalInfo.BingKey)) return;
            foreach (Layer l in Layers)
                if (Document.GetIsBaseMap(l)) return;
            string query = AppCore.Infrastructure.Portal.Instance.ArcGISPortalInfo.BasemapGalleryGroupQuery;
                // Asks for one group only (count 1, starting at 1), so just the first match of the
                // gallery query is used.
                SearchResultInfo<ArcGISPortalGroup> results = await AppCore.Infrastructure.Portal.Instance.SearchGroupsTaskAsync(query, 1, 1);

            if (results != null && results.Results != null && results.Results.Count() != 0)
            {
                // For a group id of abc this builds the query group:abc, which returns up to 100
                // items of that group.
                string gQuery = string.Format("group:{0}", results.Results.First().Id);
                SearchResultInfo<ArcGISPortalItem> groupResults = await AppCore.Infrastructure.Portal.Instance.SearchItemsTaskAsync(gQuery, QuerySortField.Relevance, QuerySortOrder.Ascending, 100, 1);

                if (groupResults != null && groupResults.Results != null)
                {
                    // Picks the first web map item whose title equals the portal's default basemap
                    // title. When none matches, itm is null and that null is passed to SetBasemap.
                    ArcGISPortalItem itm = groupResults.Results.FirstOrDefault(s =>
                        s.Type == ItemType.WebMap && s.Title == AppCore.Infrastructure.Portal.Instance.ArcGISPortalInfo.DefaultBaseMap.Title );
                    SetBasemap(itm);
                }
            }
        }

        List<IntervalHelper> IntervalHelpers { get; set; }
    }
}
