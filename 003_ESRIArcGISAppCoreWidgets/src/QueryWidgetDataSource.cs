/*
 * Narrows a parent data source to the features matching a stored where clause and optional spatial
 * filter. Each query first awaits Repair and returns a canceled result with an error if that
 * fails. A caller's spatial filter is intersected with the stored one, and QueryWrapper joins the
 * caller's query with the where clause using "And" before the parent runs it. The client-query
 * overload first runs this filtered query, then limits the client's object IDs to the matched
 * features before calling the base query.
 */
using ESRI.ArcGIS.Client;
using System.Runtime.Serialization;
using ESRI.ArcGIS.Client.Geometry;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;

namespace ESRI.ArcGIS.AppCore.Widgets
{
  [DataContract(Name = "queryWidgetDataSource")]
  internal class QueryWidgetDataSource : DataSource
  {
    public QueryWidgetDataSource()
    {
      this.Type = DataSourceType.QueryWidget;
    }
    public string WhereClause { get; internal set; }
    public Geometry SpatialFilter { get; internal set; }

    public async override Task<QueryResult> ExecuteQuery(Query queryIn = null)
    {
      bool repair = await this.Repair();

      if (!repair)
      {
        return new QueryResult() { Canceled = true, Error = new InvalidOperationException("The data source is not able to access its services.") };
      }

      // An empty where clause returns an empty feature list without asking the parent, so an unset
      // filter matches nothing.
      if (string.IsNullOrEmpty(this.WhereClause))     
        return new QueryResult() { Features = new List<Graphic>() };   

      var newSpatialFilter = await this.CombineSpatialFilters(queryIn != null ? queryIn.SpatialFilter : null);

      return await this.ParentDataSource.ExecuteQuery(new QueryWrapper(queryIn, this.WhereClause, newSpatialFilter, "And"));
    }

    /// <summary>
    /// Returns the one filter that is present, or null if neither is; two envelopes intersect
    /// locally, other pairs go through the geometry service.
    /// </summary>
    private async Task<Geometry> CombineSpatialFilters(Geometry geometry)
    {
      if (geometry == null)
        return this.SpatialFilter;

      if (this.SpatialFilter == null)
        return geometry;

      if (this.SpatialFilter is Envelope && geometry is Envelope)
        return (this.SpatialFilter as Envelope).Intersection(geometry as Envelope);

      return await AppCore.Infrastructure.Common.GeometryService.Intersect(this.SpatialFilter, geometry);
    }

    public override async Task<FeatureSet> ExecuteQuery(ESRI.ArcGIS.Client.Tasks.Query clientQuery, CancellationToken cancelToken)
    {
      if (string.IsNullOrEmpty(this.WhereClause))
        return new FeatureSet();

      var result = await this.ExecuteQuery(null);
      if (result.Error != null)
        throw result.Error;

      if (clientQuery == null || result.Features.Count <= 0)
        return new FeatureSet(result.Features);

      // Each matched feature contributes the ObjectIdField value of its attributes.
      int[] queryObjectIDs = result.Features.Select(gr => Convert.ToInt32(gr.Attributes[this.ObjectIdField])).ToArray();
      // Caller IDs are kept only if also matched, e.g. {1,2,5} with matches {2,5,9} gives {2,5};
      // with no caller IDs the matched IDs are used, and clientQuery itself is changed.
      if (clientQuery.ObjectIDs != null && clientQuery.ObjectIDs.Length > 0)
      {
        if (queryObjectIDs.Length > 0)
        {
          clientQuery.ObjectIDs = clientQuery.ObjectIDs.Intersect(queryObjectIDs).ToArray();
        }            
      }
      else
      {
        clientQuery.ObjectIDs = queryObjectIDs;
      }

      return await base.ExecuteQuery(clientQuery, cancelToken);
    }

    /// <summary>
    /// Runs the same repair check, where clause and combined spatial filter as ExecuteQuery, but
    /// asks the parent for a statistic.
    /// </summary>
    public async override Task<QueryResult> ExecuteQueryStatistic(Statistic statistic, Query queryIn)
    {
      bool repair = await this.Repair();

      if (!repair)
      {
        return new QueryResult() { Canceled = true, Error = new InvalidOperationException("The data source is not able to access its services.") };
      }

      if (string.IsNullOrEmpty(this.WhereClause))
        return new QueryResult() { Features = new List<Graphic>() };

      var newSpatialFilter = await this.CombineSpatialFilters(queryIn != null ? queryIn.SpatialFilter : null);

      return await this.ParentDataSource.ExecuteQueryStatistic(statistic, new QueryWrapper(queryIn, this.WhereClause, newSpatialFilter, "And"));
    }
  }
}
