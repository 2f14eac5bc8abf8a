using System.Threading;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Tasks;

namespace ESRI.ArcGIS.AppCore.Widgets
{
  /// <summary>
  /// Query parameters to use when querying feature data in a FeatureLayer.
  /// </summary>
  internal class Query
  {
    private DataSource _dataSource;
    private CancellationTokenSource _cts;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public Query()
    {
      // Geometry is returned unless a caller turns it off.
      ReturnGeometry = true;
    }

    /// <summary>
    /// Gets or sets the list of fields to return with each feature.
    /// </summary>
    public virtual string[] Fields { get; set; }

    /// <summary>
    /// Gets or sets whether to return geometry with the features.
    /// </summary>
    public virtual bool ReturnGeometry { get; set; }

    /// <summary>
    /// Gets or sets a field name to order the returned results by. Use Order to define 
    /// the sort order.
    /// </summary>
    public virtual string SortField { get; set; }

    /// <summary>
    /// Gets or sets the order that results should be returned in.
    /// </summary>
    public virtual SortOrder SortOrder { get; set; }

    /// <summary>
    /// Gets or sets a SQL statement that defines what query is to be run. Features returned will have values 
    /// for a field that matches the specified value. 
    /// </summary>
    public virtual string WhereClause { get; set; }

    /// <summary>
    /// Gets or sets a spatial filter on the query request.
    /// </summary>
    public virtual Geometry SpatialFilter { get; set; }

    /// <summary>
    /// Gets the executing data source.
    /// </summary>
    public virtual DataSource ExecutingDataSource
    {
      get { return _dataSource; }
    }

    /// <summary>
    /// Gets or sets the cancellation token.
    /// </summary>
    public virtual CancellationToken CancellationToken { get; set; }

    /// <summary>
    /// Execute when any active request using this query should be canceled.
    /// </summary>
    internal virtual void Cancel()
    {
      // Nothing happens when Start has not run or the caller supplied its own token, since no
      // source exists in either case.
      if (_cts != null)
      {
        _cts.Cancel();
      }
    }

    /// <summary>
    /// Execute when this query is starting.
    /// </summary>
    /// <param name="dataSource"></param>
    internal virtual void Start(DataSource dataSource)
    {
      // A token supplied by the caller is kept as is and no source is created, so Cancel has no
      // effect for it; cancelling is then left to the caller's own source.
      if (CancellationToken == System.Threading.CancellationToken.None)
      {
        _cts = new CancellationTokenSource();
        CancellationToken = _cts.Token;
      }

      _dataSource = dataSource;
    }

    /// <summary>
    /// Execute when this query has completed.
    /// </summary>
    internal virtual void Completed()
    {
      // The token is reset only when this query created it, so a later Start builds a fresh source
      // instead of reusing a disposed one. A caller-supplied token survives Completed unchanged.
      if (_cts != null)
      {
        _cts.Dispose();
        _cts = null;
        CancellationToken = System.Threading.CancellationToken.None;
      }

      // The data source is cleared in every case, so ExecutingDataSource reads null between runs.
      _dataSource = null;
    }
  }

  /// <summary>
  /// Provides an easy way to add additional parameters to an existing query. Types that may need to 
  /// wrap a query in order to alter it's behavior should use this type or override this class.
  /// </summary>
  internal class QueryWrapper : Query
  {
    #region Private Members

    /// <summary>
    /// Never null after construction; a default query stands in when none is passed.
    /// </summary>
    private Query _query;

    #endregion Private Members

    /// <summary>
    /// Create a new query object with the given filters.
    /// </summary>
    /// <param name="query"></param>
    /// <param name="filter"></param>
    /// <param name="spatialFilter"></param>
    /// <param name="logicalOperator"></param>
    public QueryWrapper(Query query, string filter, Geometry spatialFilter, string logicalOperator = "And")
    {
      // Create a default query.
      _query = query ?? new Query();
      // The spatial filter is not merged: this one replaces the wrapped query's for the wrapper,
      // even when null.
      SpatialFilter = spatialFilter;

      // Cache the filter.
      string cachedFilter = filter;

      // Combine this filter with the wrapped query's filter: ({0}) {1} ({2}).
      if (query != null && !string.IsNullOrEmpty(query.WhereClause))
      {
        if (!string.IsNullOrEmpty(cachedFilter))
        {
          // Each side is wrapped in parentheses so an OR inside either clause cannot bind across
          // the joining operator. Example: filter "A=1", operator "And", wrapped clause "B=2 OR
          // C=3" gives "(A=1) And (B=2 OR C=3)".
          cachedFilter = string.Format("({0}) {1} ({2})", filter, logicalOperator, query.WhereClause);          
        }
        else
        {
          // An empty new filter keeps the wrapped query's clause rather than dropping it.
          cachedFilter = query.WhereClause;
        }
      }

      // Set the filter.
      WhereClause = cachedFilter;
    }

    #region Overrides

    /// <summary>
    /// Gets or sets the list of fields to return with each feature.
    /// </summary>
    public override string[] Fields
    {
      // Fields, sorting and geometry settings read and write through to the wrapped query, so
      // changes made via the wrapper also alter it.
      get { return _query.Fields; }
      set { _query.Fields = value; }
    }

    /// <summary>
    /// Gets or sets whether to return geometry with the features.
    /// </summary>
    public override bool ReturnGeometry
    {
      get { return _query.ReturnGeometry; }
      set
      {
        if (_query != null)
        {
          _query.ReturnGeometry = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets a field name to order the returned results by. Use Order to define 
    /// the sort order.
    /// </summary>
    public override string SortField
    {
      get { return _query.SortField; }
      set { _query.SortField = value; }
    }

    /// <summary>
    /// Gets or sets the order that results should be returned in.
    /// </summary>
    public override SortOrder SortOrder
    {
      get { return _query.SortOrder; }
      set { _query.SortOrder = value; }
    }

    /// <summary>
    /// Gets or sets a SQL statement that defines what query is to be run. Features returned will have values 
    /// for a field that matches the specified value. 
    /// </summary>
    public override string WhereClause { get; set; }

    /// <summary>
    /// Gets or sets a spatial filter on the query request.
    /// </summary>
    public override Geometry SpatialFilter { get; set; }

    /// <summary>
    /// Gets the executing data source.
    /// </summary>
    public override DataSource ExecutingDataSource
    {
      // Start is forwarded, so the data source is recorded on the wrapped query and read back from
      // it.
      get { return _query.ExecutingDataSource; }
    }

    /// <summary>
    /// Gets the cancellation token.
    /// </summary>
    public override CancellationToken CancellationToken
    {
      // Read-only here; the token, cancellation, start and completion all belong to the wrapped
      // query, so one Cancel stops the request whichever object it is called on.
      get { return _query.CancellationToken; }
    }

    /// <summary>
    /// Cancels the executing query.
    /// </summary>
    internal override void Cancel()
    {
      _query.Cancel();
    }

    /// <summary>
    /// Executes when the query is starting.
    /// </summary>
    /// <param name="dataSource"></param>
    internal override void Start(DataSource dataSource)
    {
      _query.Start(dataSource);
    }

    /// <summary>
    /// Execute when the query has completed.
    /// </summary>
    internal override void Completed()
    {
      _query.Completed();
    }

    #endregion Overrides
  }
}
