using System.Collections.Generic;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.AppCore.Widgets;

namespace ESRI.ArcGIS.OperationsDashboard
{
    /// <summary>
    /// Represents a data source.
    /// </summary>
    public sealed class DataSource
    {
        #region [Constuctors]
        
        /// <summary>
        /// Wraps the internal source without copying it; every property below reads the wrapped
        /// instance on each access.
        /// </summary>
        internal DataSource(ESRI.ArcGIS.AppCore.Widgets.DataSource dataSource)
        {
            InternalDataSource = dataSource;
        }

        #endregion

        #region Internal Properties

        internal ESRI.ArcGIS.AppCore.Widgets.DataSource InternalDataSource { get; private set; }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the id of the data source.
        /// </summary>
        /// <value>The id of the data source.</value>
        public string Id
        {
            get { return InternalDataSource.Id; }
        }
        /// <summary>
        /// Gets the name of the data source.
        /// </summary>
        /// <value>The name of the data source.</value>
        public string Name
        {
            get { return InternalDataSource.Name; }
        }
        /// <summary>
        /// Gets a field list of data source.
        /// </summary>
        /// <value>A field list of data source.</value>
        public IList<Field> Fields 
        { 
            get { return InternalDataSource.Fields; } 
        }
        /// <summary>
        /// Gets the name of the object id field in the data source.
        /// </summary>
        /// <value>The name of the object id field.</value>
        public string ObjectIdFieldName
        {
            get { return InternalDataSource.ObjectIdField; }
        }
        /// <summary>
        /// Gets the name of the display field.
        /// </summary>
        /// <value>The name of the display field.</value>
        public string DisplayFieldName
        {
            get { return InternalDataSource.DisplayField; }
        }
        /// <summary>
        /// Indicates if a datasource is broken.
        /// </summary>
        /// <value><c>true</c> if the datasource is broken; otherwise, <c>false</c>.</value>
        public bool IsBroken
        {
            get { return InternalDataSource.IsBroken; }
        }
        /// <summary>
        /// Indicates if a datasource is a feature selection datasource.
        /// </summary>
        /// <value><c>true</c> if the datasource is a feature selection datasource; otherwise, <c>false</c>.</value>
        public bool IsSelectable
        {
            // True only when the wrapped source is a FeatureSelectionDataSource.
            get { return InternalDataSource is FeatureSelectionDataSource; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Queries the data source for features.
        /// </summary>
        /// <param name="query">The query to execute.</param>
        /// <returns>The result of the query.</returns>
        public async Task<QueryResult> ExecuteQueryAsync(Query query)
        {
            if (query == null)
                throw new System.ArgumentNullException("query");
            // The wrapped query object is passed on as is, so changes made to the Query after this
            // call starts also reach the running query.
            var result = await InternalDataSource.ExecuteQuery(query.InternalQuery);
            // Tags the result with this source's Id so callers can tell which source answered.
            return new QueryResult(Id, result);
        }
        /// <summary>
        /// Queries the data source for statistics.
        /// </summary>
        /// <param name="statistic">The statistic to execute.</param>
        /// <param name="query">The queryParam to execute.</param>
        /// <returns>The result of the query for a given statistic.</returns>
        public async Task<QueryResult> ExecuteQueryStatisticAsync(Statistic statistic, Query query)
        {
            if (query == null)
                throw new System.ArgumentNullException("query");
            // The statistic is mapped to the internal enum before the call; unknown values fall
            // back to Sum.
            var result = await InternalDataSource.ExecuteQueryStatistic(ClientToInternal(statistic), query.InternalQuery);
            return new QueryResult(Id, result);
        }
        /// <summary>
        /// Queries the data source for features with the match object ids.
        /// </summary>
        /// <param name="objectIds">Object IDs to find.</param>
        /// <param name="query">The queryParam to execute.</param>
        /// <returns>The result of the query for the given object ids.</returns>
        public async Task<QueryResult> ExecuteQueryObjectIdsAsync(int[] objectIds, Query query)
        {
            if (query == null)
                throw new System.ArgumentNullException("query");
            // A filter by object ids cannot be combined with a where clause, so a non-empty
            // WhereClause is rejected before any query runs; null and empty are both allowed.
            if (!string.IsNullOrEmpty(query.WhereClause))
                throw new System.ArgumentException("Cannot specify a WhereClause when querying for features by object ids. Make sure Query.WhereClause is set to null.");
            // objectIds is passed on without a check, so its null and empty cases depend on the
            // wrapped source.
            var result = await InternalDataSource.ExecuteQueryObjectIDs(objectIds, query.InternalQuery);
            return new QueryResult(Id, result);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Any value other than Descending maps to Ascending.
        /// </summary>
        private SortOrder ClientToInternal(ESRI.ArcGIS.Client.Tasks.SortOrder order)
        {
            switch (order)
            {
                case ESRI.ArcGIS.Client.Tasks.SortOrder.Descending:
                    return SortOrder.Descending;

                default:
                    return SortOrder.Ascending;
            }
        }
        /// <summary>
        /// Sum and any undefined value map to Sum.
        /// </summary>
        private ESRI.ArcGIS.AppCore.Widgets.Statistic ClientToInternal(ESRI.ArcGIS.OperationsDashboard.Statistic statistic)
        {
            switch (statistic)
            {
                case Statistic.Count:
                    return ESRI.ArcGIS.AppCore.Widgets.Statistic.Count;

                case Statistic.Average:
                    return ESRI.ArcGIS.AppCore.Widgets.Statistic.Average;

                case Statistic.Min:
                    return ESRI.ArcGIS.AppCore.Widgets.Statistic.Min;

                case Statistic.Max:
                    return ESRI.ArcGIS.AppCore.Widgets.Statistic.Max;

                case Statistic.StdDev:
                    return ESRI.ArcGIS.AppCore.Widgets.Statistic.StdDev;

                case Statistic.Sum:
                default:
                    return ESRI.ArcGIS.AppCore.Widgets.Statistic.Sum;
            }
        }

        #endregion
    }

    /// <summary>
    /// Represents result returned from a data source query.
    /// </summary>
    public sealed class QueryResult
    {
        #region [Constructors]

        internal QueryResult(string dataSourceId, ESRI.ArcGIS.AppCore.Widgets.QueryResult result)
        {
            DataSourceId = dataSourceId;
            // The result's feature list is passed on without copying, and Canceled and Error are
            // carried over so callers can check them instead of catching an exception.
            Features = result.Features;
            Canceled = result.Canceled;
            Error = result.Error;
        }

        #endregion
        
        #region Properties
        /// <summary>
        /// Gets the ID of the datasource this results was queried from.
        /// </summary>
        public string DataSourceId { get; private set; }
        /// <summary>
        /// Gets the features found from the query.
        /// </summary>
        public IList<Graphic> Features { get; private set; }
        /// <summary>
        /// Indicates whether the query was canceled.
        /// </summary>
        public bool Canceled { get; private set; }
        /// <summary>
        /// The exception thrown during when the query executed.
        /// </summary>
        public System.Exception Error { get; private set; }
        #endregion
    }

    /// <summary>
    /// Represents a query on a data source.
    /// </summary>
    public sealed class Query
    {
        #region [Constructor]

        /// <summary>
        /// Initializes a new instance of <see cref="Query"/> class.
        /// </summary>
        public Query()
        {
            // Every constructor except the two that take returnGeometry sets ReturnGeometry to
            // false, so results carry attributes only unless the caller asks for geometry.
            InternalQuery = new ESRI.ArcGIS.AppCore.Widgets.Query() { ReturnGeometry = false };
        }
        /// <summary>
        /// Initializes a new instance of <see cref="Query"/> class.
        /// </summary>
        /// <param name="whereClause">The query string</param>
        public Query(string whereClause)
        {
            InternalQuery = new ESRI.ArcGIS.AppCore.Widgets.Query() { WhereClause = whereClause, ReturnGeometry = false };
        }
        /// <summary>
        /// Initializes a new instance of <see cref="Query"/> class.
        /// </summary>
        /// <param name="whereClause">The query string</param>
        /// <param name="fields">The fields to include in the result graphics</param>
        public Query(string whereClause, string[] fields)
        {
            InternalQuery = new ESRI.ArcGIS.AppCore.Widgets.Query() { WhereClause = whereClause, Fields = fields, ReturnGeometry = false };
        }
        /// <summary>
        /// Initializes a new instance of <see cref="Query"/> class.
        /// </summary>
        /// <param name="whereClause">The query string</param>
        /// <param name="fields">The fields to include in the result graphics</param>
        /// <param name="sortField">The name of the field used to sort the result graphics</param>
        /// <param name="sortOrder">The sort order of the result graphics</param>
        public Query(string whereClause, string[] fields, string sortField, ESRI.ArcGIS.Client.Tasks.SortOrder sortOrder)
        {
            // The client sort order is converted here; any value other than Descending becomes
            // Ascending.
            InternalQuery = new ESRI.ArcGIS.AppCore.Widgets.Query() { WhereClause = whereClause, Fields = fields, SortField = sortField, SortOrder = ClientToInternal(sortOrder), ReturnGeometry = false };
        }
        /// <summary>
        /// Initializes a new instance of <see cref="Query"/> class.
        /// </summary>
        /// <param name="whereClause">The query string</param>
        /// <param name="spatialFilter">A Geometry specifying an additional constraint on the query</param>
        /// <param name="returnGeometry">Indicates whether the graphic features in the result should contain geometry</param>
        public Query(string whereClause, Geometry spatialFilter, bool returnGeometry)
        {
            InternalQuery = new ESRI.ArcGIS.AppCore.Widgets.Query() { WhereClause = whereClause, SpatialFilter = spatialFilter, ReturnGeometry = returnGeometry };
        }
        /// <summary>
        /// Initializes a new instance of <see cref="Query"/> class.
        /// </summary>
        /// <param name="whereClause">The query string</param>
        /// <param name="fields">The fields to include in the result graphics</param>
        /// <param name="sortField">The name of the field used to sort the result graphics</param>
        /// <param name="sortOrder">The sort order of the result graphics</param>
        /// <param name="spatialFilter">A Geometry specifying an additional constraint on the query</param>
        /// <param name="returnGeometry">Indicates whether the graphic features in the result should contain geometry</param>
        public Query(string whereClause, string[] fields, string sortField, ESRI.ArcGIS.Client.Tasks.SortOrder sortOrder, Geometry spatialFilter, bool returnGeometry)
        {
            InternalQuery = new ESRI.ArcGIS.AppCore.Widgets.Query() { Fields = fields, ReturnGeometry = returnGeometry, WhereClause = whereClause, SortField = sortField, SortOrder = ClientToInternal(sortOrder), SpatialFilter = spatialFilter };
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the fields to return in the result graphics.
        /// </summary>
        public string[] Fields
        {
            get { return InternalQuery.Fields; }
            set { InternalQuery.Fields = value; }
        }
        /// <summary>
        /// Gets or sets whether the graphic features returned by the query should contain geometry.
        /// </summary>
        public bool ReturnGeometry
        {
            get { return InternalQuery.ReturnGeometry; }
            set { InternalQuery.ReturnGeometry = value; }
        }
        /// <summary>
        /// Gets or sets the name of the field whose value is used to sort the result graphics.
        /// </summary>
        public string SortField
        {
            get { return InternalQuery.SortField; }
            set { InternalQuery.SortField = value; }
        }
        /// <summary>
        /// Gets or sets the sort order of the result graphics.
        /// </summary>
        public ESRI.ArcGIS.Client.Tasks.SortOrder SortOrder
        {
            // The getter converts back to the client enum, so any internal value other than
            // Ascending or Descending reads as Ascending.
            get { return InternalToClient(InternalQuery.SortOrder); }
            set { InternalQuery.SortOrder = ClientToInternal(value); }
        }
        /// <summary>
        /// Gets or sets the query string.
        /// </summary>
        public string WhereClause
        {
            get { return InternalQuery.WhereClause; }
            set { InternalQuery.WhereClause = value; }
        }
        /// <summary>
        /// Gets or sets a Geometry specifying an additional constraint on the query.
        /// </summary>
        public Geometry SpatialFilter
        {
            get { return InternalQuery.SpatialFilter; }
            set { InternalQuery.SpatialFilter = value; }
        }
        #endregion
        #region Internal Properties

        /// <summary>
        /// Every public property reads or writes this object directly, and the same instance is
        /// what DataSource passes to the wrapped source.
        /// </summary>
        internal ESRI.ArcGIS.AppCore.Widgets.Query InternalQuery { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Cancels the Query.
        /// </summary>
        public void Cancel()
        {
            // Cancels through the shared inner query, so it also affects a query already started
            // with this object.
            InternalQuery.Cancel();
        }

        #endregion

        #region Private Methods

        private ESRI.ArcGIS.AppCore.Widgets.SortOrder ClientToInternal(ESRI.ArcGIS.Client.Tasks.SortOrder order)
        {
            switch (order)
            {
                case ESRI.ArcGIS.Client.Tasks.SortOrder.Descending:
                    return ESRI.ArcGIS.AppCore.Widgets.SortOrder.Descending;

                default:
                    return ESRI.ArcGIS.AppCore.Widgets.SortOrder.Ascending;
            }
        }
        /// <summary>
        /// Any internal value other than Ascending or Descending reads back as Ascending.
        /// </summary>
        private ESRI.ArcGIS.Client.Tasks.SortOrder InternalToClient(ESRI.ArcGIS.AppCore.Widgets.SortOrder order)
        {
            switch (order)
            {
                case ESRI.ArcGIS.AppCore.Widgets.SortOrder.Ascending:
                    return ESRI.ArcGIS.Client.Tasks.SortOrder.Ascending;
                case ESRI.ArcGIS.AppCore.Widgets.SortOrder.Descending:
                    return ESRI.ArcGIS.Client.Tasks.SortOrder.Descending;
                default:
                    return ESRI.ArcGIS.Client.Tasks.SortOrder.Ascending;
            }
        }

        #endregion
    }
}
