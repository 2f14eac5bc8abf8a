using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Infrastructure.Webmap;
using ESRI.ArcGIS.Client;
using System.Threading.Tasks;
using System.Linq.Expressions;
using ESRI.ArcGIS.Client.WebMap;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Toolkit;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    /// <summary>
    /// MapWidget's associated ViewModel.  Handles logic for constructing the Map
    /// with the proper Layers and Widgets.
    /// </summary>
    internal partial class MapWidgetViewModel : WidgetViewModel, IMapScreen
    {
        // FeatureLayes are only added to the map if they have been added to 
        // the web map by the user. This happens automaticaly when an AGOL web map
        // is first saved, but not when a web map is saved via the Portal API. This
        // might also be true for AGOL rest service maps. The problem is that 
        // the OperationalLayers list doesn't contain any FeatureLayers in these
        // cases, and the map can't draw any, the point being it acts like there are
        // no FeatureLayers at all. This method detects the problem and fixes it by
        // creating and adding those FeatureLayers.
#region Broken Web Map Repair

#pragma warning disable 472
        // is the web map broken?
        private async void BrokenWebmapDetectAndRepair()
        {
            if (!IsBroken)
            {
                return;
            }

            bool changed = false;
            try
            {
                // fix the broken data sources and layers
                changed = await RepairBrokenFeatureLayerDataSources();

                // fix the uninitialized data sources
                if (IsBroken)
                {
                    // The second repair runs only if the first pass still leaves the map broken.
                    // Its result is combined so a change from either pass raises the notice.
                    bool uninitializedChanged = await RepairUninitializedFeatureLayerDataSources();
                    changed = changed || uninitializedChanged;
                }
            }
            finally
            {
                // The warning notice is raised only when a repair changed something. An exception
                // in either repair leaves changed false.
                if (changed)
                {
                    NotifyPropertyChanged(() => ShowWarning);

                    // notify any interested parties
                    ShowWarningChanged(this, EventArgs.Empty);
                }
            }
        }
#pragma warning restore 472

        private async Task<bool> RepairBrokenFeatureLayerDataSources()
        {
            // is there anything the user needs to worry about?
            if (ProvidedFeatureLayerDataSources.Any(d => d.IsBroken && d.WebmapLayer != null && d.FeatureLayer == null))
            {
                // The saved web map is reloaded to get layer objects for the operational layers
                // missing from the current map. On a load error nothing is changed.
                WebmapHelper.WebmapResult result = await WebmapHelper.GetWebmap(MapWidget.MapId);
                if (result.Error != null)
                {
                    return false;
                }

                // get a list of the broken FeatureLayers
                List<Layer> brokenLayers = 
                    result.Map.Layers.Where((Layer l) => { return !Document.GetIsBaseMap(l); }).ToList();
                if (brokenLayers.Count == 0)
                {
                    return false;
                }

                // fix the problem by clearing the operational layers
                result.Map.Layers.Clear();
                int i = 0; // index into broken layers
                // j starts just past the base map layers, so restored operational layers go in
                // after them. The operational layer order from the web map is kept.
                int j = Layers.Where(Document.GetIsBaseMap).Count();
                List<Layer> restoredLayers = new List<Layer>();
                // Both lists are walked in web map order. i only moves forward when the next
                // non-base layer matches, so matches are expected to appear in the same order in
                // both lists.
                foreach (ESRI.ArcGIS.Client.WebMap.WebMapLayer wml in result.Webmap.OperationalLayers)
                {
                    if (i >= brokenLayers.Count)
                    {
                        break;
                    }

                    // found a match
                    if (brokenLayers[i].ID == wml.Id)
                    {
                        // restore it to the Layers collection
                        if (j >= Layers.Count || Layers[j].ID != wml.Id)
                        {
                            // A layer is inserted only if position j does not already hold the
                            // same ID. This stops a layer that is still present from being added
                            // twice.
                            Layers.Insert(j, brokenLayers[i]);
                            restoredLayers.Add(brokenLayers[i]);
                        }

                        i++;
                    }

                    // next layer?
                    if (j < Layers.Count && Layers[j].ID == wml.Id)
                        j++;
                }

                if (restoredLayers.Count == 0)
                {
                    return false;
                }
                    
                // Only restored FeatureLayers that are not yet initialized are initialized, and
                // all of them run together. This finishes before default properties and map tips
                // are applied to the layers.
                IEnumerable<FeatureLayer> layers = restoredLayers.OfType<FeatureLayer>().Where(fl => !fl.IsInitialized);
                await Task.WhenAll(layers.Select(fl => fl.InitializeLayer(false)));

                SetupDefaultFeatureLayerProperties(restoredLayers);
                SetMapTips(restoredLayers);

                // fix broken data sources
                List<FeatureLayerDataSource> brokenFeatureLayerDataSources = new List<FeatureLayerDataSource>();
                foreach (FeatureLayerDataSource ds in ProvidedFeatureLayerDataSources.Where(ds => ds.IsBroken))
                {
                    // attemp to repair the data source's layer information
                    WebMapLayer webmapLayer = WebMap.FindLayer(ds.LayerId);
                    if (webmapLayer == null)
                    {
                        continue;
                    }

                    FeatureLayer layer = Map.FindLayer(webmapLayer.Id) as FeatureLayer;
                    if (layer == null || string.IsNullOrEmpty(layer.Url))
                    {
                        continue;
                    }

                    // The data source is initialized against the restored map layer before
                    // IsBroken is cleared. A source whose layer cannot be found or has no Url
                    // stays broken and is left for the uninitialized-source repair.
                    await ds.Initialize(layer, webmapLayer, 0);
                    ds.IsBroken = false;

                    // prepare it to be updated
                    brokenFeatureLayerDataSources.Add(ds);
                }

                // restored at least one previously broken data source
                if (brokenFeatureLayerDataSources.Count == 0)
                {
                    return false;
                }

                // Only repaired sources that are still in ProvidedFeatureLayerDataSources get
                // their feature layer properties updated.
                IEnumerable<FeatureLayerDataSource> repairedBrokenFeatureLayerDataSources
                    = brokenFeatureLayerDataSources.Intersect(ProvidedFeatureLayerDataSources);

                UpdateFeatureLayerProperties(repairedBrokenFeatureLayerDataSources);

                // Selection and filtered data sources are linked to the repaired parents, so
                // derived sources follow the parent again.
                LinkSelectionDataSourcesToParents(brokenFeatureLayerDataSources);
                LinkFilteredDataSourcesToParents(brokenFeatureLayerDataSources);

                // Sources with AutoUpdate set are left to their own refresh. Only the others are
                // updated here once.
                foreach (FeatureLayerDataSource d in brokenFeatureLayerDataSources.Where(d => !d.AutoUpdate))
                {
                    OperationViewModel.Instance.UpdateDataSource(d);
                }

                return true;
            }

            return false;
        }

        // detect and repair uninitialized FeatureLayerDataSources
        private async Task<bool> RepairUninitializedFeatureLayerDataSources()
        {
            List<FeatureLayerDataSource> initialized = new List<FeatureLayerDataSource>();
            foreach (FeatureLayerDataSource d in ProvidedFeatureLayerDataSources.Where(ds => ds.IsBroken))
            {
                if (await d.Repair())
                {
                    initialized.Add(d);
                }
            }

            // An empty result means no broken data source could be repaired, so no warning change
            // is reported.
            if (initialized.Count < 1)
            {
                return false;
            }

            foreach (FeatureLayerDataSource d in initialized.Where(d => !d.AutoUpdate))
            {
                OperationViewModel.Instance.UpdateDataSource(d);
            }

            NotifyPropertyChanged(() => ShowWarning);
            return true;
        }
#endregion
    }

    internal class IntervalHelper
    {
        public IntervalHelper(int systemIntervalSeconds, Layer layer, int layerIntervalSeconds)
        {
            // Integer division truncates, so the target is a whole number of system ticks. For
            // example, 300 / 60 gives 5 ticks and 90 / 60 gives 1 tick. A zero system interval
            // throws DivideByZeroException.
            IntervalTarget = layerIntervalSeconds / systemIntervalSeconds;
            Layer = layer;
            Reset();
        }

        // called when the global system interval is up
        public void OnSystemInterval()
        {
            IntervalCount++;
        }

        // have we reached the interval target yet?
        public bool CanUpdate
        {
            // This is true only when the count equals the target exactly. Once the count passes
            // the target it stays false, so callers must Reset after each update.
            get { return IntervalCount == IntervalTarget; }
        }

        public void Reset()
        {
            IntervalCount = 0;
        }

        public Layer Layer
        {
            get;
            private set;
        }

        private int IntervalTarget
        {
            get;
            set;
        }

        private int IntervalCount
        {
            get;
            set;
        }
    }
}
