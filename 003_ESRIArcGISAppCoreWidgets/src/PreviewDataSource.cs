/*
 * Answers queries from an in-memory list of graphics rather than from a service, so filter
 * settings can be previewed against a small sample. Each query first awaits Repair and reports
 * failure when it returns false: a canceled result with an error, or a thrown exception for the
 * client query. The simple query sorts the list by one attribute. The client query narrows object
 * IDs to those held locally before handing off to the base query. The statistic query computes
 * over the list through the base helper.
 */
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Tasks;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.AppCore.Widgets
{
  /// <summary>
  /// An in-memory datasource used for editing filter settings in edit mode.
  /// </summary>
  internal class PreviewDataSource : DataSource
  {
    public IList<Graphic> Data { get; set; }

    public override bool CanSelfRepair
    {
      get
      {
        return false;
      }
    }

    private bool _isBroken = false;
    public override bool IsBroken
    {
      get
      {
        return _isBroken;
      }
      set
      {
        SetProperty(ref _isBroken, value, "IsBroken");
      }
    }

    public override async Task<QueryResult> ExecuteQuery(Query query = null)
    {
      // Access ParentDataSource to repair ParentDataSource service
      if (!(await Repair()))
        return new QueryResult { Canceled = true, Error = new InvalidOperationException("The data source is not able to access its services.") };

      // With no query, no sort field or no data, Data is returned as the same list instance,
      // unsorted, and may be null.
      if (query == null || string.IsNullOrEmpty(query.SortField) || Data == null)
        return new QueryResult { Features = Data };

      IOrderedEnumerable<Graphic> sortedEnumerable;

      if (query.SortOrder == SortOrder.Ascending)
      {
        sortedEnumerable = Data.OrderBy(feature =>
          feature.Attributes[query.SortField]);
      }
      else
      {
        sortedEnumerable = Data.OrderByDescending(feature =>
          feature.Attributes[query.SortField]);
      }

      IEnumerable<Graphic> sortedResults = sortedEnumerable;

      // Sorting is deferred until here, where the results are copied into a new list, so the
      // caller does not hold a reference to Data.
      return new QueryResult { Features = new List<Graphic>(sortedResults) };
    }

    public override async Task<FeatureSet> ExecuteQuery(ESRI.ArcGIS.Client.Tasks.Query clientQuery, System.Threading.CancellationToken cancelToken)
    {
      // Access ParentDataSource to repair ParentDataSource service
      if (!(await Repair()))
        throw new InvalidOperationException("The data source is not able to access its services.");

      // Null or empty data returns an empty FeatureSet and never reaches the base query.
      if (Data == null || Data.Count() <= 0)
        return new FeatureSet();

      if (clientQuery == null)
        return new FeatureSet(Data);

      int[] ids = Data.Select(ObjectId).ToArray();

      // Requested IDs are intersected with the local ones: asking for {3, 7} while holding {1, 3,
      // 5} leaves {3}. With none requested, every held ID is used. Either way the caller's query
      // object is modified.
      if (clientQuery.ObjectIDs != null && clientQuery.ObjectIDs.Length > 0)
      {
        if (ids.Length > 0)
          clientQuery.ObjectIDs = clientQuery.ObjectIDs.Intersect(ids).ToArray();
      }
      else
      {
        clientQuery.ObjectIDs = ids;
      }

      return await base.ExecuteQuery(clientQuery, cancelToken);
    }

    private int ObjectId(Graphic gr)
    {
      // A null attribute value converts to 0, and a non-numeric value makes Convert.ToInt32 throw.
      return Convert.ToInt32(gr.Attributes[ObjectIdField]);
    }

    public override async Task<QueryResult> ExecuteQueryStatistic(Statistic statistic, Query query)
    {
      // Access ParentDataSource to repair ParentDataSource service
      if (!(await Repair()))
        return new QueryResult { Canceled = true, Error = new InvalidOperationException("The data source is not able to access its services.") };

      Graphic feature = ExecuteQueryStatistic(statistic, Data, query);
      // A null statistic feature gives null Features, not an empty list.
      return new QueryResult
      {
        Features = (feature != null) ? new List<Graphic> { feature } : null,
      };
    }
  }
}
