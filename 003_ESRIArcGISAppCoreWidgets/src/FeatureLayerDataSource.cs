using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Helpers;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.Widgets
{    
    [DataContract(Name = "featureLayerDataSource")]
    internal class FeatureLayerDataSource : DataSource
    {
        #region Private Fields

        private PopupInfo _popupInfo;
        private bool _dateFormatInitialized;
        private string _serverType;

        #endregion

        #region Constructors

        public FeatureLayerDataSource()
        {            
            Type = DataSourceType.FeatureLayer;            
        }

        internal FeatureLayerDataSource(FeatureLayer featureLayer)
        {
            FeatureLayer = featureLayer;
        }

        #endregion

        #region Public Properties

        [DataMember(Name = "layerId")]
        public string LayerId { get; set; }

        [DataMember(Name = "mapId")]
        public string MapId { get; set; }

        // The title of the web map layer is the source's name.
        public string Title
        {
            get { return Name; }
            set { Name = value; }
        }

        // The web map layer whose popup the source shows.
        public WebMapLayer PopupLayer
        {
            get { return WebmapLayer; }
            set { WebmapLayer = value; }
        }

        internal FeatureContainer FeatureContainer { get; set; }

        internal ESRI.ArcGIS.Client.Tasks.QueryTask QueryTask { get; set; }

        internal int MaxRecords { get; set; }

        internal Widgets.Map.MapWidgetViewModel DataSourceUpdater { get; set; }

        internal IDictionary<string, FeaturePopupDataSource> PopupDataSources { get; set; }

        internal List<string> GridVisibleColumns { get; set; }

        internal IEnumerable<Widgets.Map.FeaturePopupAttachment> Attachments { get; set; }

        internal FeaturePopupDataSource CachedPopup { get; set; }

        #endregion

        #region Public Members

        /// <summary>
        /// Initializes the <em>FeatureLayerDataSource</em> with a FeatureLayer and WebMapLayer.
        /// </summary>
        /// <param name="featureLayer">The FeatureLayer to initialize with.</param>
        /// <param name="webmapLayer">The WebMapLayer to initialize with.</param>
        /// <param name="sublayerId">The id of the sublayer to initialize with.</param>
        internal async Task Initialize(FeatureLayer featureLayer, WebMapLayer webmapLayer, int sublayerId = 0)
        {
            // Initializing again with the same layer is allowed; a different layer throws.
            if (FeatureLayer != null && FeatureLayer != featureLayer)
            {
                throw new InvalidOperationException("Datasource already initialized");
            }

            FeatureLayer = featureLayer;
            WebmapLayer = webmapLayer;

            // Popup info is reset on every call and stays null when there is no webmap layer or no
            // layer info.
            _popupInfo = null;
            if (WebmapLayer == null)            
                return;            
            if (featureLayer == null || featureLayer.LayerInfo == null)
            {
                _popupInfo = null;
                return;
            }

            if (webmapLayer.SubLayers != null)
            {
                // The webmap sublayer's renderer replaces the layer's renderer, but only when the
                // whole definition chain down to the renderer is present.
                var webmaplayer = webmapLayer.SubLayers.FirstOrDefault(sl => sl.Id == sublayerId);
                if ((webmaplayer != null) && webmaplayer.LayerDefinition != null && webmaplayer.LayerDefinition.DrawingInfo != null && webmaplayer.LayerDefinition.DrawingInfo.Renderer != null)
                {
                    FeatureLayer.Renderer = webmaplayer.LayerDefinition.DrawingInfo.Renderer;
                }
            }

            _popupInfo = await WebmapLayer.GetPopupInfo(featureLayer.LayerInfo.Name, sublayerId);
        }

        #endregion

        #region Repairable Implementation
        /// <summary>
        /// Determines if the widget can repair itself.
        /// </summary>
        public override bool CanSelfRepair
        {
            // Self-repair needs both the feature layer and the webmap layer that produced it.
            get { return FeatureLayer != null && WebmapLayer != null; }
        }

        /// <summary>
        /// Attempts to repair the data source by checking that the feature service can be reached.
        /// </summary>
        public override async Task<bool> Repair()
        {
            // A source that is not broken reports success without contacting the service.
            if (!IsBroken)
            {
                return true;
            }
            if (CanSelfRepair)
            {
                // The service root, derived from the layer URL, is only checked for reachability;
                // any returned service info clears the broken flag.
                FeatureService serviceInfo = await FeatureService.GetServiceInfo(FeatureService.GetServerUrl(FeatureLayer.Url));
                if (serviceInfo != null)
                {
                    IsBroken = false;
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region DataSource Overridden Members

        public override PopupInfo PopupInfo
        {
            get { return _popupInfo; }
        }
        
		/// <summary>
		/// Executes a query and provides a result.  If no query is provided, will attempt to return all features
		/// that can be reached by this data source.
		/// </summary>
		/// <param name="query">The requested query, or null.</param>
		/// <returns>A task that can be awaited, which will result in a QueryResult instance.</returns>
        public override async Task<QueryResult> ExecuteQuery(Query query = null)
        {
			// A broken source that can self-repair still tries the query instead of failing at
			// once.
			if (IsBroken && !CanSelfRepair)
			{
						return new QueryResult()
						{
							Canceled = true,
							Error = new InvalidOperationException("The data source is not able to access its services.")
						};
			}
			
			// Initialize the serverType
			bool success = await InitServerType();
			if (success == false)
			{
				// A failed date-format lookup marks the source broken, so later Repair calls will
				// check the service again.
				IsBroken = true;
				return new QueryResult()
				{
					Canceled = true,
					Error = new InvalidOperationException("The data source is not able to access its services.")
				};
			}
			
            SpatialReference spatialRef = null;
            // The map's spatial reference is looked up only when geometry is returned; a null
            // query counts as returning geometry.
            if (query == null || query.ReturnGeometry)
            {
                spatialRef = GetMapWidgetSpatialReference();
            }			
            
            // Get the spatial filter and apply it to the query
            Geometry spatialFilter = query == null ? null : query.SpatialFilter;
            Query serviceQuery = ApplyFilters(query, spatialFilter);
			return await ExecuteFeatureLayerQuery(spatialRef, serviceQuery);
        }

        /// <summary>
        /// Executes a query for features.
        /// </summary>
        /// <param name="clientQuery">The query information to execute.</param>
        /// <param name="cancelToken">A token for a cancel signal.</param>
        /// <returns>A task that can be awaited which will provide a result.</returns>
        public override async Task<FeatureSet> ExecuteQuery(ESRI.ArcGIS.Client.Tasks.Query clientQuery, CancellationToken cancelToken)
        {
            // Get the result for the current filter
            QueryResult queryResult = await ExecuteQuery();

            // Exception happened, fire an error
            if (queryResult.Error != null)
            {
                throw queryResult.Error;
            }
            
            // No clientQuery, or no features after filtering, means there are no ids to narrow by,
            // so the filtered set is returned without a second query.
            if (clientQuery == null || queryResult.Features.Count <= 0)
            {
                return new FeatureSet(queryResult.Features);
            }
            
            // The caller's query is narrowed to the ids that pass this source's filters. Its
            // ObjectIDs and OutSpatialReference are changed in place.
            int[] objectIds = queryResult.Features.Select(GetObjectId).ToArray();

            // An empty id list from the caller takes every filtered id. Otherwise only ids in both
            // lists remain, for example {1,2,3} and {2,3,4} give {2,3}.
            if (clientQuery.ObjectIDs == null || clientQuery.ObjectIDs.Length <= 0)
            {
                clientQuery.ObjectIDs = objectIds;
            }
            else if (objectIds.Length > 0)
            {
                clientQuery.ObjectIDs = clientQuery.ObjectIDs.Intersect(objectIds).ToArray();
            }

            if (clientQuery.ReturnGeometry &&
                clientQuery.OutSpatialReference == null)
            {
                // A spatial reference the caller set is kept; the map's is used only when none was
                // given.
                clientQuery.OutSpatialReference = GetMapWidgetSpatialReference();
            }            

            return await base.ExecuteQuery(clientQuery, cancelToken);
        }
        
        /// <summary>
        /// Executes a query and calculates a summary statistic of the result.
        /// </summary>
        /// <param name="statistic">The statistic to calculate.</param>
        /// <param name="query">The query that the statistic works on.</param>
        /// <returns>A task that can be awaited which returns a result.</returns>
        public override async Task<QueryResult> ExecuteQueryStatistic(Statistic statistic, Query query)
        {
			if (IsBroken && !CanSelfRepair)
			{
						return new QueryResult()
						{
							Canceled = true,
							Error = new InvalidOperationException("The data source is not able to access its services.")
						};
			}
			
			// Initialize the serverType
			bool success = await InitServerType();
			if (success == false)
			{
				IsBroken = true;
				return new QueryResult()
				{
					Canceled = true,
					Error = new InvalidOperationException("The data source is not able to access its services.")
				};
			}
			
            if (query == null || query.ReturnGeometry)
            {
                SpatialReference spatialRef = GetMapWidgetSpatialReference();
            }
            
            // Get the spatial filter and apply it to the query
            Geometry spatialFilter = query == null ? null : query.SpatialFilter;
            Query serviceQuery = ApplyFilters(query, spatialFilter);
            return await ExecuteFeatureLayerQueryStatistic(statistic, serviceQuery);
        }

        #endregion
        
        #region Internal Members

        /// <summary>
        /// Each filter's SQL is OR-combined with the previous ones, starting from null, so a
        /// feature matching any filter passes. That combined clause is then AND-combined with the
        /// caller's query. With no filters, or an empty list, the query comes back unchanged, and
        /// may be null.
        /// </summary>
        internal Query ApplyFilters(Query query, Geometry spatialFilter)
        {
            Query sqlQuery = null;
            if (Filters != null)
            {                
                foreach (var filter in Filters)
                {
                    // _serverType is null unless InitServerType found a date field and got a
                    // server type, so InitServerType must run before this.
                    string s = GetFilter(filter, _serverType);                    
                    sqlQuery = new QueryWrapper(sqlQuery, s, spatialFilter, "Or");                    
                }
            }

            // Build the attribute filter
            var serviceQuery = query;
            if (sqlQuery != null)
            {
                serviceQuery = new QueryWrapper(query, sqlQuery.WhereClause, spatialFilter, "And");
            }            

            return serviceQuery;
        }

        /// <summary>
        /// Initializes the _dateFormatInitialized and _serverType variables.        
        /// </summary>
        internal async Task<bool> InitServerType()
        {
            // The server-type lookup runs only when a filter has a date parameter, and succeeds at
            // most once. If it returns an empty type, the flag stays unset so the next query
            // retries.
            if (FilterHasDateParameter && !_dateFormatInitialized)
            {
                var field = FeatureLayer.LayerInfo.Fields.FirstOrDefault(f => f.Type == Field.FieldType.Date);
                if (field == null)
                {
                    // With no date field there is nothing to format, so the source is marked
                    // initialized with _serverType left null.
                    _dateFormatInitialized = true;
                }
                else
                {
                    _serverType = await QueryDateHelper.GetDataSource(FeatureLayer.Url, field);
                    
                    if (string.IsNullOrEmpty(_serverType)) { return false; }
                    _dateFormatInitialized = true;
                }
            }
            return true;
        }
        #endregion

        #region Private Properties

        private bool FilterHasDateParameter
        {
            get
            {
                var q = Filters;
                if (q == null) { return false; }
                // True when any filter has at least one DateQueryParameter; null filters and null
                // parameter lists are skipped.
                return q.Any(x => x != null && x.Parameters != null && x.Parameters.Count(parameter => parameter is DateQueryParameter) > 0);
            }
        }
        #endregion

        /// <summary>
        /// Executes a query by object id(s) and gets a result.
        /// </summary>
        /// <param name="objectIDs">The object ids to query for.</param>
        /// <param name="queryIn">The query parameters to use, or null for defaults.</param>
        public override async Task<QueryResult> ExecuteQueryObjectIDs(int[] objectIDs, Query queryIn)
        {
			if (IsBroken && !CanSelfRepair)
			{
						return new QueryResult()
						{
							Canceled = true,
							Error = new InvalidOperationException("The data source is not able to access its services.")
						};
			}
			
            // Object-id queries refuse a where clause instead of quietly dropping it.
            if (queryIn != null && !string.IsNullOrEmpty(queryIn.WhereClause))
            {
				throw new Exception("From Client documentation:  other query parameters like Where are ignored.");
            }
			
            SpatialReference spatialRef = null;
            if (queryIn == null || queryIn.ReturnGeometry)
            {
                spatialRef = GetMapWidgetSpatialReference();
            }
            
            return await ExecuteFeatureLayerQueryObjectIDs(spatialRef, objectIDs, queryIn);
        }
        
        internal SpatialReference GetMapWidgetSpatialReference()
        {
            // Returns null when no map is linked or the linked widget is not a map widget.
            if (string.IsNullOrEmpty(MapId))
            {
                return null;
            }
            var mapWidget = OperationViewModel.Instance.FindWidget(MapId) as MapWidgetViewModel;
            if (mapWidget == null)
            {
                return null;
            }

            return mapWidget.Map.SpatialReference;
        }

        internal List<Models.Query> Filters { get; set; }

        #region Private Members

        private int GetObjectId(Graphic gr)
        {
            // Convert.ToInt32 turns a null attribute value into 0.
            return System.Convert.ToInt32(gr.Attributes[ObjectIdField]);
        }

        private static bool IsDateField(Field field)
        {
            return field.Type == Field.FieldType.Date;
        }
        #endregion
    }
}
