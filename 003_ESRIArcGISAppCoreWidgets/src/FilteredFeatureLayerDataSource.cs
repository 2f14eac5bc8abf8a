/*
 * Forwards queries through a stored filter to a parent data source: each call converts Filter into
 * query parameters and sends the caller's query, the filter and an optional spatial extent to the
 * parent, combined with "And". Before forwarding, it repairs itself and, when the filter holds
 * date parameters, looks up the server type so date values can be formatted for that server. If
 * either step fails, the call returns a canceled result with an error. The overload taking a
 * client query runs the filtered query first and then limits the client query to the object IDs it
 * found.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.AppCore.Infrastructure.Helpers;
using QueryTask = ESRI.ArcGIS.Client.Tasks.QueryTask;
using ClientQuery = ESRI.ArcGIS.Client.Tasks.Query;
using RelationshipQuery = ESRI.ArcGIS.Client.Tasks.RelationshipQuery;
using ESRI.ArcGIS.Client.Geometry;
using System.Threading;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    [DataContract(Name = "filteredFeatureLayerDataSource")]
    internal class FilteredFeatureLayerDataSource : DataSource
    {
        /// <summary>
        /// Set once the server type is known or the layer has no date field, so the lookup is
        /// skipped on later calls; it stays false after a failed lookup, so the lookup is tried
        /// again.
        /// </summary>
        private bool _dateFormatInitialized;
        /// <summary>
        /// Stays null when the filter has no date parameter; it is passed to GetFilter on every
        /// query.
        /// </summary>
        private string _serverType;

        public FilteredFeatureLayerDataSource()
            : base()
        {
            Type = DataSourceType.FilteredFeatureLayer;
        }

        [DataMember(Name = "parentDataSourceId")]
        public string ParentDataSourceId { get; set; }

        [DataMember(Name = "filter")]
        public Models.Query Filter { get; set; }

        public override bool AutoUpdate
        {
            get
            {
                // Auto-update follows the parent; the setter ignores any assigned value.
                return ParentDataSource != null && ParentDataSource.AutoUpdate;
            }
            set
            {
                //Nothing
            }
        }
        
        public override async Task<QueryResult> ExecuteQuery(Query queryIn = null)
        {
            if (!(await Repair()))
            {
                return new QueryResult() { Canceled = true, Error = new InvalidOperationException("The data source is not able to access its services.") };
            }

            if (await InitServerType() == false)
            {
                // Failing to determine the server type marks the whole data source as broken,
                // unlike a failed Repair.
                IsBroken = true;
                return new QueryResult() { Canceled = true, Error = new InvalidOperationException("The data source is not able to access its services.") };
            }

            //Convert filter to query parameters
            var filter = DataSource.GetFilter(Filter, _serverType);

            Geometry spatialGeometry = queryIn != null ? queryIn.SpatialFilter : null;
            // The caller's spatial filter may be replaced or widened by the map extent when the
            // filter asks for the current extent.
            Geometry spatialExtent = GetSpatialExtent(spatialGeometry);

            // The wrapper joins the caller's query, the converted filter and the extent with
            // "And", so the parent receives all constraints in one query.
            QueryWrapper parent = new QueryWrapper(queryIn, filter, spatialExtent, "And");

            return await ParentDataSource.ExecuteQuery(parent);
        }

        private Geometry GetSpatialExtent(Geometry envelope)
        {
            // Without a filter, or when the current-extent option is off, the caller's geometry
            // passes through unchanged.
            if (Filter == null || !this.Filter.UseCurrentExtent)
            {
                return envelope;
            }

            // A feature-layer parent with no map ID gives null, which drops the caller's geometry
            // as well.
            if (ParentDataSource != null && ParentDataSource is FeatureLayerDataSource && string.IsNullOrEmpty(((FeatureLayerDataSource)ParentDataSource).MapId))
            {
                return null;
            }

            MapWidgetViewModel vm = OperationViewModel.Instance.FindWidget(((FeatureLayerDataSource)ParentDataSource).MapId) as MapWidgetViewModel;
            if (vm == null)
            {
                return envelope;
            }
            if (envelope == null)
            {
                return vm.Map.Extent;
            }
            // The result covers both areas; for example, a map extent of (0,0)-(10,10) and a query
            // envelope of (5,5)-(20,20) give (0,0)-(20,20).
            return vm.Map.Extent.Union(envelope.Extent);
        }

        /// <summary>
        /// Checks if the filter has at least one <see cref="DateQueryParameter"/> parameter.
        /// </summary>
        private bool FilterHasDateParameter
        {
            // A null Filter counts as having no date parameter.
            get { return Filter != null ? Filter.Parameters.Count(parameter => parameter is DateQueryParameter) > 0 : false; }
        }

        /// <summary>
        /// Asynchronously initializes the service type
        /// </summary>
        /// <returns><c>True</c> when the operation completes successfully or <c>False</c> otherwise.</returns>
        private async Task<bool> InitServerType()
        {
            try
            {
                if (!FilterHasDateParameter)
                {
                    return true;
                }

                if (_dateFormatInitialized)
                {
                    return true;
                }

                //Determine the service type

                var dateField = this.FeatureLayer.LayerInfo.Fields.FirstOrDefault((field) => { return field.Type == Field.FieldType.Date; });
                // With no date field on the layer, no server type is needed and the lookup counts
                // as done.
                if (dateField == null)
                {
                    _dateFormatInitialized = true;
                    return true;
                }
                _serverType = await QueryDateHelper.GetDataSource(FeatureLayer.Url, dateField);

                // An empty answer means the format is unknown; the flag stays unset so a later
                // call retries.
                if (string.IsNullOrEmpty(_serverType))
                {
                    return false;
                }
                _dateFormatInitialized = true;
                return true;
            }
            catch
            {
                // Any exception during the lookup is reported as a plain failure.
                return false;
            }
        }

        private int GetObjectID(Graphic gr)
        {
            return Convert.ToInt32(gr.Attributes[ObjectIdField]);
        }

        public override async Task<ESRI.ArcGIS.Client.Tasks.FeatureSet> ExecuteQuery(ClientQuery clientQuery, CancellationToken cancelToken)
        {
            // Runs the filtered query with no extra constraints, to learn which features pass the
            // filter.
            QueryResult r = await ExecuteQuery();
            if (r.Error != null)
            {
                throw r.Error;
            }

            // With no client query, or no features passing the filter, the filtered features are
            // returned directly and the client query is not run.
            if (clientQuery != null && r.Features.Count > 0)
            {
                int[] objIds = r.Features.Select(this.GetObjectID).ToArray();
                if (clientQuery.ObjectIDs != null && clientQuery.ObjectIDs.Length > 0)
                {
                    if (objIds.Length > 0)
                    {
                        // Keeps only requested IDs that also pass the filter; for example, {1,2,3}
                        // requested and {2,3,4} filtered give {2,3}.
                        clientQuery.ObjectIDs = clientQuery.ObjectIDs.Intersect(objIds).ToArray();
                    }
                }
                else
                {
                    // Without requested IDs, the client query is limited to all features that pass
                    // the filter.
                    clientQuery.ObjectIDs = objIds;
                }
                return await base.ExecuteQuery(clientQuery, cancelToken);
            }
            else
            {
                return new ESRI.ArcGIS.Client.Tasks.FeatureSet(r.Features);
            }
        }

        public override async Task<QueryResult> ExecuteQueryStatistic(Statistic statistic, Query queryIn)
        {
            // Uses the same repair, server-type and filter steps as ExecuteQuery, but asks the
            // parent for a statistic.
            if (!(await Repair()))
            {
                return new QueryResult() { Canceled = true, Error = new InvalidOperationException("The data source is not able to access its services.") };
            }

            if (await InitServerType() == false)
            {
                IsBroken = true;
                return new QueryResult() { Canceled = true, Error = new InvalidOperationException("The data source is not able to access its services.") };
            }

            //Convert filter to query parameters
            var filter = DataSource.GetFilter(Filter, _serverType);

            Geometry spatialGeometry = queryIn != null ? queryIn.SpatialFilter : null;
            Geometry spatialExtent = GetSpatialExtent(spatialGeometry);

            QueryWrapper parent = new QueryWrapper(queryIn, filter, spatialExtent, "And");

            return await ParentDataSource.ExecuteQueryStatistic(statistic, parent);
        }
    }
}
