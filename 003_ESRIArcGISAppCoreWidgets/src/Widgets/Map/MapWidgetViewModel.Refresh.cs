/*
 * Keeps the map widget's layers in step with their sources. Basemap layers are swapped in from a
 * portal webmap. Feature layers are re-queried so their graphics match the service: first by the
 * current map extent, then by object ID for selected graphics the extent query missed, and then
 * the selection data source is updated. Pending queries are kept in _queries so a newer extent
 * refresh of the same data source can cancel them, and each path checks Canceled before it touches
 * graphics. The followed feature is kept out of the extent removal and refreshed by its own object
 * ID query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Webmap;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    using Query = ESRI.ArcGIS.AppCore.Widgets.Query;
    internal partial class MapWidgetViewModel : WidgetViewModel, IMapScreen
    {
        /// <summary>
        /// Callers cannot await this async void method, so the basemap changes only after the
        /// webmap download finishes. Nothing changes when the download gives no map.
        /// </summary>
        internal async void SetBasemap(Client.Portal.ArcGISPortalItem basemap)
        {
            WebmapHelper.WebmapResult r = await WebmapHelper.GetWebmap(basemap);
            if (r.Map != null)
            {
                var layers = new List<Client.Layer>();
                foreach (var l in r.Map.Layers)
                    layers.Add(l);
                // The downloaded layers are copied out first and the webmap's own collection is
                // cleared, so that collection no longer holds them when they are inserted here.
                r.Map.Layers.Clear();

                // Current basemap layers are gathered first and removed in a second loop, because
                // removing from Layers while enumerating it would throw.
                var baseLayers = new List<Client.Layer>();
                foreach (var layer in Layers)
                {
                    if (Client.WebMap.Document.GetIsBaseMap(layer))
                        baseLayers.Add(layer);
                }
                foreach (var item in baseLayers)
                {
                    Layers.Remove(item);
                }

                int insertIndex = 0;
                // Example: with Layers [op1, op2] and refIndex 2, new layers [b1, b2, ref1] go as
                // follows. b1 goes to 0 (refIndex 3), b2 goes to 1 (refIndex 4) and ref1 goes to
                // 4, giving [b1, b2, op1, op2, ref1].
                int refIndex = GetReferenceIndex(Layers);

                foreach (var l in layers)
                {
                    if (r.Webmap.BaseMap.IsReference(l))
                    {
                        Layers.Insert(refIndex, l);
                    }
                    else
                    {
                        Layers.Insert(insertIndex++, l);
                    }
                    // Every insertion, base or reference, shifts the reference slot up by one.
                    // Moving refIndex with each layer also keeps several reference layers in their
                    // original order.
                    refIndex++;
                }
            }
        }

        // Shows the basemap the widget's ChangeBasemap names: with no id the map's basemap layers
        // are removed, otherwise the basemap gallery's basemap of that id replaces them.
        private async Task ChangeBasemap(string basemapId)
        {
            if (Map == null)
                return;
            if (basemapId == null)
            {
                // ToList snapshots the matching layers so that removing them does not modify
                // Layers while it is being enumerated.
                foreach (var layer in Layers.Where(Client.WebMap.Document.GetIsBaseMap).ToList())
                    Layers.Remove(layer);
                return;
            }
            // The id is matched against each basemap's Title. A null list from FindBasemaps, or no
            // matching title, leaves the map unchanged.
            var basemap = (await MapTools.BasemapGallery.BasemapGalleryViewModel.FindBasemaps())?.FirstOrDefault(item => item.Title == basemapId);
            if (basemap != null)
                SetBasemap(basemap);
        }

        /// <summary>
        /// Callers cannot await this async void method, so the extent query and the object ID
        /// follow-up finish after control has returned to the caller.
        /// </summary>
        private async void RefreshFeatureLayer(FeatureLayerDataSource dataSource)
        {
            var featureLayer = dataSource.FeatureLayer;
            if (featureLayer != null && featureLayer.IsInitialized && !string.IsNullOrEmpty(featureLayer.Url))
            {
                // Because && binds tighter than ||, the refresh is skipped when the webmap layer's
                // own scale range excludes the current scale, or when the feature layer's range
                // does.
                if (dataSource.WebmapLayer != null && !Map.IsLayerInVisibleScaleRange(dataSource.WebmapLayer.MinimumScale, dataSource.WebmapLayer.MaximumScale)
                    || !Map.IsLayerInVisibleScaleRange(featureLayer))
                    return;

                // A null result means the extent query was cancelled. That skips only the object
                // ID follow-up; the selection data source is still updated.
                var nonRefreshedSelectedGraphics = await RefreshGraphicsForMapExtent(dataSource);

                if (nonRefreshedSelectedGraphics != null && nonRefreshedSelectedGraphics.Count > 0)
                    RefreshSelectedGraphicsOutsideOfMapExtent(dataSource, nonRefreshedSelectedGraphics);

                var selectionDataSource = GetSelectionDataSource(dataSource.FeatureLayer);
                if (selectionDataSource != null)
                    OperationViewModel.Instance.UpdateDataSource(selectionDataSource);
            }
        }

        /// <summary>
        /// Graphics returned by the object ID query are updated in place, and those not returned
        /// are removed from the layer.
        /// </summary>
        private async void RefreshSelectedGraphicsOutsideOfMapExtent(FeatureLayerDataSource dataSource, IList<Client.Graphic> nonRefreshedSelectedGraphics)
        {
            var featureLayer = dataSource.FeatureLayer;

            List<int> ids = new List<int>();
            foreach (var graphic in nonRefreshedSelectedGraphics)
                ids.Add((int)graphic.Attributes[featureLayer.LayerInfo.ObjectIdField]);

            var query = new Query();
            // The query sits in _queries while it is pending, so an extent refresh of the same
            // data source can cancel it.
            _queries.Add(query);
            QueryResult result = await dataSource.ExecuteQueryObjectIDs(ids.ToArray(), query);
            _queries.Remove(query);

            // A cancelled result leaves every graphic in place.
            if (result.Canceled)
                return;

            foreach (var updatedGraphic in result.Features)
            {
                var graphic = featureLayer.FindGraphic(updatedGraphic);
                if (graphic == null)
                    continue;
                UpdateMapPoint(graphic, updatedGraphic.Geometry as Client.Geometry.MapPoint);
                graphic.CopyAttributes(updatedGraphic);
                // Crossing off updated graphics leaves only those the service did not return.
                nonRefreshedSelectedGraphics.Remove(graphic);
            }

            // Remove selected graphics that didn't refresh
            foreach (var graphic in nonRefreshedSelectedGraphics)
            {
                // Following stops before the followed graphic leaves the layer.
                if (graphic == FollowedFeature)
                    StopFollowingFeature();

                try
                {
                    featureLayer.Graphics.Remove(graphic);
                }
                catch (Client.FeatureService.ValidationException)
                {
                }
            }
        }

        private async Task<IList<Client.Graphic>> RefreshGraphicsForMapExtent(FeatureLayerDataSource dataSource)
        {
            var featureLayer = dataSource.FeatureLayer;
            // Pending queries of this data source are cancelled so that an earlier, slower result
            // cannot overwrite this newer one; their callers see Canceled and stop.
            foreach (Query q in _queries.ToArray())
            {
                if (q.ExecutingDataSource == dataSource)
                {
                    q.Cancel();
                }
            }

            var query = new Query { SpatialFilter = Map.Extent };
            _queries.Add(query);
            QueryResult result = await dataSource.ExecuteQuery(query);
            _queries.Remove(query);

            // Null tells RefreshFeatureLayer that nothing was refreshed.
            if (result.Canceled)
                return null;

            // Starts as a copy of all current graphics. Each one matched by the result is crossed
            // off, so what remains was missing from the extent result.
            var nonRefreshedGraphics = featureLayer.Graphics != null ? new List<Client.Graphic>(featureLayer.Graphics) : new List<Client.Graphic>();
            foreach (var updatedGraphic in result.Features)
            {
                // The followed feature is crossed off without being updated here, so it is not
                // removed below.
                if (SkipFollowedFeature(featureLayer, updatedGraphic))
                {
                    nonRefreshedGraphics.Remove(FollowedFeature);
                    continue;
                }

                var graphic = featureLayer.FindGraphic(updatedGraphic);
                if (graphic == null) // we don't have the graphic in the layer
                {
                    try
                    {
                        // Features the layer lacks are added. A failed add is ignored so the
                        // remaining features still refresh.
                        featureLayer.Graphics.Add(updatedGraphic);
                    }
                    catch (Exception)
                    {
                        // Ignore
                    }

                    continue;
                }
                try
                {
                    // Point graphics move with AnimatePosition, while other geometries are
                    // replaced outright.
                    if (featureLayer.LayerInfo.GeometryType == Client.Tasks.GeometryType.Point)
                    {
                        graphic.AnimatePosition(updatedGraphic.Geometry as Client.Geometry.MapPoint);
                    }
                    else
                    {
                        graphic.Geometry = updatedGraphic.Geometry;
                    }
                }
                catch (Exception)
                {
                    // Geometry or service issue; ignore
                }

                try
                {
                    graphic.CopyAttributes(updatedGraphic);
                }
                catch (Exception)
                {
                    // Geometry or service issue; ignore
                }

                nonRefreshedGraphics.Remove(graphic);
            }

            // This list holds the graphics that are not selected and are not the followed feature.
            // Selected graphics outside the extent stay so they can be refreshed by object ID.
            var unselectedGraphics = (from g in nonRefreshedGraphics
                                                where !g.Selected &&
                                                !(FollowedFeatureLayer == featureLayer && g == FollowedFeature)
                                                select g).ToList();

            // Remove non-selected graphics that no longer display in the map
            foreach (Client.Graphic g in unselectedGraphics)
            {
                // A graphic that was not selected and is not the followed feature is removed from
                // the layer; a ValidationException here is swallowed.
                try
                {
                    featureLayer.Graphics.Remove(g);
                }
                catch (Client.FeatureService.ValidationException)
                {
                    // Ignore
                }
                nonRefreshedGraphics.Remove(g);
                if (_featurePopupResult != null &&
                    _featurePopupResult.Contains(g))
                {
                    // Removed graphics are also dropped from the popup result.
                    _featurePopupResult.Remove(g);
                }
            }

            // Example: the layer holds A inside the extent, B selected outside it and C unselected
            // outside it, and the result returns A and D. A is updated, D is added, C is removed,
            // and [B] is returned.
            return nonRefreshedGraphics;
        }

        private async Task<bool> RefreshFollowedFeatureIfOutsideMapExtent(FeatureLayerDataSource dataSource)
        {
            // The conditions short-circuit in order, so the object ID query runs only for the
            // followed layer, when centering is on and the extent change was not caused by
            // following. The map pans only if the refreshed feature is not centered.
            if (dataSource.FeatureLayer == FollowedFeatureLayer &&
                !_mapExtentChangedRequestedByFollowedFeature &&
                IsCenteringOnFollowedFeature &&
                (await RefreshFollowedFeature(dataSource)) &&
                !IsFollowedFeatureCenteredOnMap)
            {
                return PanToFollowedFeature();
            }
            return false;
        }

        private async Task<bool> RefreshFollowedFeature(FeatureLayerDataSource dataSource = null)
        {
            var _queryObjectID = new Query();
            _queries.Add(_queryObjectID);
            // The ID is read before the await. FollowedFeature is checked again afterwards because
            // following may have stopped meanwhile.
            var ids = new int[] { (int)FollowedFeature.Attributes[dataSource.FeatureLayer.LayerInfo.ObjectIdField] };
            QueryResult result = await dataSource.ExecuteQueryObjectIDs(ids, _queryObjectID);
            _queries.Remove(_queryObjectID);
            if (result.Canceled) return false;
            if (FollowedFeature == null)
                return false;
            // An empty result means the service no longer returns the feature, so following ends.
            if (result.Features.Count == 0)
            {
                StopFollowingFeature();
                return false;
            }
            // Only the first returned feature is used.
            Client.Graphic updatedGraphic = result.Features[0];
            UpdateMapPoint(FollowedFeature, updatedGraphic.Geometry as Client.Geometry.MapPoint);
            FollowedFeature.CopyAttributes(updatedGraphic);
            return true;
        }

        private async Task<Client.Graphic> FindGraphicAsync(Client.FeatureLayer featureLayer, ESRI.ArcGIS.Client.Graphic graphic)
        {
            // The layer is searched first, and the service is queried only when the layer lacks
            // the graphic.
            var g = featureLayer.FindGraphic(graphic);
            if (g != null)
                return g;

            var ds = DataSources.FirstOrDefault(d => d.FeatureLayer == featureLayer);
            if (ds == null)
                return null;

            // Only one lookup query is kept. Starting a new one cancels the previous one, whose
            // caller then gets null.
            if (_findGraphicQuery != null)
                _findGraphicQuery.Cancel();

            // Builds a clause such as "<field> = 42" from the object ID field name and the
            // graphic's ID.
            _findGraphicQuery = new Query() { WhereClause = string.Format("{0} = {1}", featureLayer.LayerInfo.ObjectIdField, graphic.Attributes[featureLayer.LayerInfo.ObjectIdField].ToString()) };

            QueryResult result = await ds.ExecuteQuery(_findGraphicQuery);

            _findGraphicQuery = null;

            // Anything other than exactly one match gives null.
            if (result.Canceled || result.Features.Count != 1)
                return null;

            try
            {
                // The found feature is added to the layer and returned; if adding throws, null is
                // returned instead.
                featureLayer.Graphics.Add(result.Features[0]);
            }
            catch
            {
                return null;
            }

            return result.Features[0];
        }
    }
}
