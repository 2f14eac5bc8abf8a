/*
 * Queries one map-service sublayer for features that intersect a small square around a clicked map
 * point, and returns them asynchronously. Identify stores its QueryTask in a field and clears the
 * cancel flag, so that Cancel can abort the request while it is running. A result that arrives
 * after Cancel is dropped. A later Identify call replaces the stored task, so Cancel only reaches
 * the most recent one. Cancellation, failure and a missing feature set all return null rather than
 * an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Tasks;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    using Query = ESRI.ArcGIS.Client.Tasks.Query;
    class IdentifyOperation
    {
        private QueryTask _currentQuery;
        /// <summary>
        /// Set by Cancel and checked after the await, so a result that completes after cancelling
        /// is discarded.
        /// </summary>
        private bool _isCanceled;

        /// <summary>
        /// Cancels current query
        /// </summary>
        public void Cancel()
        {
            if (_currentQuery != null)
                _currentQuery.CancelAsync();

            _currentQuery = null;
            _isCanceled = true;
        }

        /// <summary>
        /// Identifies features
        /// </summary>
        /// <param name="map">Current map</param>
        /// <param name="mapPoint">Where clicked?</param>
        /// <param name="subLayerUrl">Layer to Identify</param>
        /// <param name="where">Where clause</param>
        /// <returns></returns>
        public async Task<IEnumerable<Graphic>> Identify(Client.Map map, MapPoint mapPoint, string subLayerUrl, string where = null)
        {
            // Five screen pixels expressed in map units. For example, a resolution of 2 gives a
            // tolerance of 10, which makes a 20×20 envelope centred on the click.
            double tolerance = map.Resolution * 5;

            _currentQuery = new QueryTask(subLayerUrl); // Creating a query task
            // Cleared here so that a Cancel from an earlier identify does not discard this result.
            _isCanceled = false;

            var geometry = new Envelope(mapPoint.X - tolerance, // Create query geometry
                mapPoint.Y - tolerance,
                mapPoint.X + tolerance,
                mapPoint.Y + tolerance) { SpatialReference = mapPoint.SpatialReference };

            var query = new Query
            {
                Geometry = geometry,
                SpatialRelationship = SpatialRelationship.esriSpatialRelIntersects,
                OutSpatialReference = mapPoint.SpatialReference,
                ReturnGeometry = true,
                MaxAllowableOffset = map.Resolution,
                Where = where
            };
            // The wildcard requests every attribute field.
            query.OutFields.Add("*");
            try
            {
                // Execute query
                var results = await _currentQuery.ExecuteTaskAsync(query);
                if (_isCanceled || results == null || results.FeatureSet == null)
                    return null;

                return results.FeatureSet.Features;
            }
            catch (Exception)
            {
                // Any exception, including one raised by CancelAsync, is turned into null, so
                // callers cannot tell a failure from an empty answer.
                return null;
            }
        }
    }
}
