/*
 * Serves as the serializable base for data sources that read features from a feature service layer
 * and can be chained to a parent source. While a parent is set, IsBroken, FeatureLayer,
 * WebmapLayer and the base PopupInfo are read from the parent, their setters are ignored, and the
 * parent's change notifications for IsBroken, CanSelfRepair and FeatureLayer are raised again on
 * the child. The protected query helpers build a client query from the widget Query, the layer's
 * own Where and an optional filter. They run a QueryTask against FeatureLayer.Url and wrap
 * features, cancellation or errors in a QueryResult. Each helper calls Cancel on the widget Query,
 * then Start(this) before the request, then Completed in a finally block. A failed request sets
 * IsBroken, a successful one clears it, and Repair is the gate the object-id and client-query
 * paths check first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Infrastructure.Webmap;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.Client.WebMap;
using Field = ESRI.ArcGIS.Client.Field;
using FieldInfo = ESRI.ArcGIS.Client.WebMap.FieldInfo;
using Map = ESRI.ArcGIS.Client.Map;
using Query = ESRI.ArcGIS.AppCore.Widgets.Models.Query;
using QueryTask = ESRI.ArcGIS.Client.Tasks.QueryTask;


namespace ESRI.ArcGIS.AppCore.Widgets
{
  /// <summary>
  /// The KnownType list lets the DataContract serializer write and read the listed concrete
  /// subclasses where a DataSource is declared.
  /// </summary>
  [KnownType(typeof (FeatureSelectionDataSource))]
  [KnownType(typeof (DynamicMapServiceDataSource))]
  [KnownType(typeof (WidgetDataSource))]
  [KnownType(typeof (QueryWidgetDataSource))]
  [KnownType(typeof (FilteredFeatureLayerDataSource))]
  [KnownType(typeof (FeatureServiceDataSource))]
  [KnownType(typeof (FeatureLayerDataSource))]
  [DataContract]
  internal abstract class DataSource : Observable
  {
    /// <summary>
    /// Used only by a source without a parent, since IsBroken reads the parent's value otherwise.
    /// </summary>
    private bool _isBroken;
    private WebMapLayer _webmapLayer;
    private FeatureLayer _featureLayer;
    /// <summary>
    /// Set through ParentDataSource so that the PropertyChanged subscription follows the current
    /// parent.
    /// </summary>
    private DataSource _parentDataSource;

    #region Constructor

    /// <summary>
    /// The DataContract serializer does not run constructors, so a deserialized instance keeps the
    /// "id" it was saved with rather than a new GUID.
    /// </summary>
    protected DataSource()
    {
      Id = Guid.NewGuid().ToString();
    }

    #endregion

    #region Properties

    [DataMember(Name = "type")]
    public DataSourceType Type { get; protected set; }

    [DataMember(Name = "id")]
    public string Id { get; set; }

    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "autoUpdate")]
    public virtual bool AutoUpdate { get; set; }

    /// <summary>
    /// Broken state is owned by the top of the parent chain: a child reports its parent's flag, and
    /// assigning it on a child does nothing.
    /// </summary>
    public virtual bool IsBroken
    {
      get { return ParentDataSource == null ? _isBroken : ParentDataSource.IsBroken; }
      set
      {
        if (ParentDataSource != null)
          return;

        SetProperty(ref _isBroken, value, "IsBroken");
      }
    }

    /// <summary>
    /// In the base class only a parent can make a source repairable, so a source without a parent
    /// reports false unless a subclass overrides this.
    /// </summary>
    public virtual bool CanSelfRepair
    {
      get { return (ParentDataSource != null && ParentDataSource.CanSelfRepair); }
    }


    /// <summary>
    /// Returns true at once when not broken and false when repair isn't possible; otherwise the
    /// parent's Repair result decides, e.g. a broken child of a repairable parent returns whatever
    /// the parent's repair returns.
    /// </summary>
    public virtual async Task<bool> Repair()
    {
      if (!IsBroken)
        return true;

      if (!CanSelfRepair)
        return false;

      if (ParentDataSource != null)
        return (await ParentDataSource.Repair());

      // The base class has no way to repair a source without a parent, so it reports failure here.
      return false;
    }


    /// <summary>
    /// Read from the current FeatureLayer's LayerInfo, which for a child is the parent's layer;
    /// null when there is no layer.
    /// </summary>
    public virtual IList<Field> Fields
    {
      get { return FeatureLayer != null ? FeatureLayer.LayerInfo.Fields : null; }
    }

    public virtual string ObjectIdField
    {
      get { return FeatureLayer != null ? FeatureLayer.LayerInfo.ObjectIdField : null; }
    }

    public virtual string DisplayField
    {
      get { return FeatureLayer != null ? FeatureLayer.LayerInfo.DisplayField : null; }
    }

    /// <summary>
    /// When SetProperty reports no change the subscriptions are left as they are; otherwise the old
    /// parent is unsubscribed before the new one is subscribed, so only one parent's events reach
    /// Parent_PropertyChanged.
    /// </summary>
    public DataSource ParentDataSource
    {
      get { return _parentDataSource; }
      set
      {
        var oldParent = ParentDataSource;
        if (!SetProperty(ref _parentDataSource, value, "ParentDataSource"))
          return;

        if (oldParent != null)
          oldParent.PropertyChanged -= Parent_PropertyChanged;

        if (ParentDataSource != null)
          ParentDataSource.PropertyChanged += Parent_PropertyChanged;
      }
    }

    /// <summary>
    /// Only these three properties are raised again because their getters depend on the parent;
    /// other parent changes, such as WebmapLayer, are not passed on.
    /// </summary>
    protected void Parent_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyNameIs(() => IsBroken))
      {
        NotifyPropertyChanged(() => IsBroken);
        return;
      }

      if (e.PropertyNameIs(() => CanSelfRepair))
      {
        NotifyPropertyChanged(() => CanSelfRepair);
        return;
      }

      if (e.PropertyNameIs(() => FeatureLayer))
      {
        NotifyPropertyChanged(() => FeatureLayer);
        return;
      }
    }


    /// <summary>
    /// The setter is protected internal and has no effect while a parent is set, so a child always
    /// shows its parent's layer.
    /// </summary>
    public FeatureLayer FeatureLayer
    {
      get { return ParentDataSource == null ? _featureLayer : ParentDataSource.FeatureLayer; }
      protected internal set
      {
        if (ParentDataSource != null)
          return;

        SetProperty(ref _featureLayer, value, "FeatureLayer");
      }
    }


    /// <summary>
    /// Follows the same parent-first rule as FeatureLayer.
    /// </summary>
    public WebMapLayer WebmapLayer
    {
      get
      {
        return ParentDataSource == null ? _webmapLayer : ParentDataSource.WebmapLayer;
      }
      protected set
      {
        if (ParentDataSource != null)
          return;

        SetProperty(ref _webmapLayer, value, "WebmapLayer");
      }
    }

    /// <summary>
    /// A source without a parent has no popup info here unless a subclass overrides it;
    /// GetOrMakePopupInfo builds one when this is null.
    /// </summary>
    public virtual PopupInfo PopupInfo
    {
      get { return ParentDataSource == null ? null : ParentDataSource.PopupInfo; }
    }

    /// <summary>
    /// Subclasses that return true are expected to supply a name through GetWidgetDisplayName; the
    /// base returns null for any field.
    /// </summary>
    public virtual bool SupportsDisplayName
    {
      get { return false; }
    }

    public virtual string GetWidgetDisplayName(string displayField)
    {
      return null;
    }

    #endregion

    #region Query

    public abstract Task<QueryResult> ExecuteQuery(Query query = null);

    // Loads the layer's service description when it has none yet, then has the operation view
    // pass the source on to its consumers.
    public virtual async Task RefreshAsync()
    {
      if (FeatureLayer != null && !FeatureLayer.IsInitialized)
        await FeatureLayer.InitializeLayer(false);
      // The refresh still loads the layer when no operation view exists; only the hand-off is
      // skipped.
      if (OperationViewModel.Instance != null)
        OperationViewModel.Instance.UpdateDataSource(this);
    }

    // The source with that id among the given ones, or null.
    public static DataSource FindInDataSources(IEnumerable<DataSource> dataSources, string id)
    {
      // On duplicate ids the first match in enumeration order wins.
      return dataSources == null ? null : dataSources.FirstOrDefault(d => d.Id == id);
    }


    public abstract Task<QueryResult> ExecuteQueryStatistic(Statistic statistic, Query query);
    /// <summary>
    /// Runs the full ExecuteQuery and then keeps matching features on the client; a non-empty where
    /// clause is rejected with an exception before anything runs.
    /// </summary>
    public virtual async Task<QueryResult> ExecuteQueryObjectIDs(int[] objectIDs, Query queryIn)
    {
      var self = this;

      if (queryIn != null && !string.IsNullOrEmpty(queryIn.WhereClause))
        throw new Exception("From Client documentation:  other query parameters like Where are ignored.");

      // An unrepairable source yields a canceled result carrying an error rather than an
      // exception.
      if (!(await Repair())) return (new QueryResult()
      {
        Canceled = true,
        Error = new InvalidOperationException("The data source is not able to access its services.")
      });

      var features = new List<Graphic>();
      var result = await this.ExecuteQuery(queryIn);
      if (result != null && result.Canceled)
      { return (new QueryResult() { Canceled = true }); }

      // The object-id attribute must hold a boxed int for the cast to succeed; with ids [3,7] and
      // features whose ids are 1, 3 and 5, one feature is returned. A null id array gives an empty
      // list, not all features.
      if (result != null && result.Features != null && objectIDs != null)
      {
        var libResult = result.Features.Where(
          f => objectIDs.Contains((int) f.Attributes[self.ObjectIdField]));
        features.AddRange(libResult);
      }

      return (new QueryResult {Features = features});
    }

    /// <summary>
    /// Unlike the QueryResult helpers, this path throws on an unrepairable source and on request
    /// failure instead of returning an error result.
    /// </summary>
    public virtual async Task<FeatureSet> ExecuteQuery(Client.Tasks.Query clientQuery, CancellationToken cancelToken)
    {
      if (!await Repair())
        throw new InvalidOperationException("The data source is not able to access its services.");

      if (clientQuery == null)
      {
        // With no query given, all fields and geometry are requested.
        clientQuery = new Client.Tasks.Query
        {
          OutFields = new OutFields {"*"},
          ReturnGeometry = true
        };
      }
      // The caller's query object is modified in place so that the request always carries a where
      // clause matching every row.
      if (string.IsNullOrEmpty(clientQuery.Where))
        clientQuery.Where = "1=1";

      // The layer's generalization offset is used only when the caller has not set a positive one.
      if (FeatureLayer != null && FeatureLayer.MaxAllowableOffset > 0 &&
          clientQuery.MaxAllowableOffset <= 0)
        clientQuery.MaxAllowableOffset = FeatureLayer.MaxAllowableOffset;

      try
      {
        // With no FeatureLayer this line throws, which the general catch turns into IsBroken =
        // true before rethrowing.
        var task = new QueryTask(FeatureLayer.Url);
        IsBroken = false;
        var queryResult = await task.ExecuteTaskAsync(clientQuery, cancelToken);
        return queryResult.FeatureSet;
      }
      catch (OperationCanceledException)
      {
        // A cancellation is passed on without marking the source broken.
        throw;
      }
      catch
      {
        IsBroken = true;
        throw;
      }
    }


    /// <summary>
    /// Returns null while the source is broken or has no popup field infos; names are matched
    /// exactly.
    /// </summary>
    public FieldInfo FindFieldInfo(string fieldName)
    {
      return ((!IsBroken && PopupInfo != null) && PopupInfo.FieldInfos != null)
        ? PopupInfo.FieldInfos.FirstOrDefault(fi => fi.FieldName == fieldName)
        : null;
    }

    /// <summary>
    /// The label comes from the popup field info first, then the layer field's display name, else
    /// null.
    /// </summary>
    public string GetFieldLabel(string fieldName)
    {
      var fieldInfo = FindFieldInfo(fieldName);
      if (fieldInfo != null)
        return fieldInfo.Label;

      if (Fields == null)
        return null;

      var field = Fields.FirstOrDefault(f => f.Name == fieldName);
      return field == null ? null : field.GetDisplayName();
    }

    public Field FindField(string fieldName)
    {
      return ((Fields != null)
        ? Fields.FirstOrDefault(field => field.Name == fieldName)
        : null);
    }



    /// <summary>
    /// Walks both parent chains to their tops and compares the top ids; two children of the same
    /// root, or a source and itself, compare equal. A null argument gives false.
    /// </summary>
    public bool IsFromSameParent(DataSource otherDataSource)
    {
      if (otherDataSource == null)
        return false;

      var thisParent = this;
      while (thisParent.ParentDataSource != null)
        thisParent = thisParent.ParentDataSource;

      var otherParent = otherDataSource;
      while (otherParent.ParentDataSource != null)
        otherParent = otherParent.ParentDataSource;

      if (thisParent != null && otherParent != null)
        return string.Compare(thisParent.Id, otherParent.Id) == 0;
      if ((thisParent == null) && (otherParent == null))
        return string.Compare(Id, otherDataSource.Id) == 0;
      if ((thisParent == null) && (otherParent != null))
        return string.Compare(Id, otherParent.Id) == 0;
      return (thisParent != null && otherParent == null &&
        string.Compare(thisParent.Id, otherDataSource.Id) == 0);
    }

    /// <summary>
    /// Computes a statistic over graphics already in memory. It returns null for a null query, for
    /// a non-count statistic without fields, for no graphics, or when any requested field has no
    /// non-null value.
    /// </summary>
    protected static Graphic ExecuteQueryStatistic(Statistic statistic, IEnumerable<Graphic> graphics, Query query)
    {
      if (query == null)
        return null;

      if (statistic != Statistic.Count)
      {
        if (query.Fields == null || (query.Fields.Length < 1))
          return null;
      }

      // Cancel is called on the query before computing, as the server-side helpers do before
      // starting a request.
      query.Cancel();

      if ((graphics == null) || (graphics.Count() < 1))
        return null;

      var attribs = new Graphic();

      if (statistic == Statistic.Count)
      {
        // A count produces a single graphic with one "Count" attribute, the same shape
        // ExecuteFeatureLayerCount returns.
        attribs.Attributes["Count"] = graphics.Count();
        return attribs;
      }

      foreach (var field in query.Fields)
      {
        var count = 0;
        var min = double.NaN;
        var max = double.NaN;
        var sum = double.NaN;
        if (graphics != null)
        {
          foreach (var graphic in graphics)
          {
            var rawValue = graphic.Attributes[field];
            if (rawValue == null)
              continue;
            count++;
            var value = Convert.ToDouble(rawValue);
            // The first counted value seeds sum, min and max; for values 2, null and 5 this gives
            // count 2, sum 7, min 2, max 5 and an average of 3.5.
            sum = (count == 1) ? value : sum + value;
            min = (count == 1) ? value : Math.Min(min, value);
            max = (count == 1) ? value : Math.Max(max, value);
          }
        }

        if (count == 0)
          return null;

        // A statistic outside these four cases adds no entry for the field.
        switch (statistic)
        {
          case Statistic.Average:
            attribs.Attributes.Add(field, (count == 0) ? double.NaN : (sum/count));
            break;
          case Statistic.Min:
            attribs.Attributes.Add(field, min);
            break;
          case Statistic.Max:
            attribs.Attributes.Add(field, max);
            break;
          case Statistic.Sum:
            attribs.Attributes.Add(field, sum);
            break;
        }
      }

      return attribs;
    }

    #endregion

    #region Helper

    /// <summary>
    /// Returns all fields ("*") when none are listed; otherwise the listed fields plus the sort
    /// field if it is absent, e.g. Fields ["A"] and SortField "B" give ["A","B"].
    /// </summary>
    protected static OutFields GetOutFields(Query query)
    {
      if (query == null || query.Fields == null || (query.Fields.Length < 1))
      {
        return (new OutFields() {"*"});
      }
      else
      {
        var fields = new OutFields();
        fields.AddRange(query.Fields);

        if ((!String.IsNullOrEmpty(query.SortField)) && (!fields.Contains(query.SortField)))
          fields.Add(query.SortField);

        return fields;
      }
    }

    /// <summary>
    /// Errors are returned rather than thrown: a cancellation gives Canceled, and any other failure
    /// gives Canceled with Error and marks the source broken.
    /// </summary>
    protected async Task<QueryResult> ExecuteFeatureLayerQuery(SpatialReference outSpatialReference, Query queryIn, string filter = null)
    {
      var query = queryIn ?? new Query();
      query.Cancel();

      var clientQuery = new Client.Tasks.Query
                          {
                            OutFields = GetOutFields(query),
                            Where = AggregateWhereClause(query, filter),
                            ReturnGeometry = query.ReturnGeometry,
                            Geometry = query.SpatialFilter,
                            OutSpatialReference = outSpatialReference,
                          };

      // Here the layer's offset always replaces the query's, unlike the client-query overload.
      if (FeatureLayer != null && FeatureLayer.MaxAllowableOffset > 0)
        clientQuery.MaxAllowableOffset = FeatureLayer.MaxAllowableOffset;

      if (!string.IsNullOrEmpty(query.SortField))
        clientQuery.OrderByFields.Add(new OrderByField(query.SortField, query.SortOrder));

      try
      {
        
        var task = new QueryTask(FeatureLayer.Url);
        // Client caching is disabled so that repeating an identical request reaches the service
        // again.
        task.DisableClientCaching = true;
        // Start comes after the request is fully built, and the finally block calls Completed on
        // every exit from the try, including cancellation and failure.
        query.Start(this);
        var result = await task.ExecuteTaskAsync(clientQuery, query.CancellationToken);

        IsBroken = false;
        // A null response becomes an empty feature list, so callers get Features rather than null.
        return new QueryResult {Features = result != null ? result.FeatureSet.Features : new List<Graphic>()};
      }
      catch (OperationCanceledException)
      {
        return new QueryResult {Canceled = true};
      }
      catch (Exception ex)
      {
        IsBroken = true;
        return new QueryResult {Canceled = true, Error = ex};
      }
      finally
      {
        query.Completed();
      }
    }

    /// <summary>
    /// Count goes to the dedicated count request. The other statistics are computed by the server,
    /// with one OutStatistic per field whose output name is the field name itself. With no fields,
    /// an empty result is returned that is neither canceled nor in error.
    /// </summary>
    protected async Task<QueryResult> ExecuteFeatureLayerQueryStatistic(Statistic statistic, Query queryIn, string filter = null)
    {
      var query = queryIn ?? new Query();
      query.Cancel();

      if (statistic == Statistic.Count)
        return (await ExecuteFeatureLayerCount(query, filter));

      if ((query.Fields == null) || (query.Fields.Length < 1))
        return (new QueryResult());

      var queryStatistic = new Client.Tasks.Query
                             {
                               Where = AggregateWhereClause(query, filter),
                               Geometry = query.SpatialFilter
                             };
      foreach (var field in query.Fields)
      {
        queryStatistic.OutStatistics.Add(new OutStatistic(field, field, statistic));
      }

      try
      {
        var task = new QueryTask(FeatureLayer.Url);
        query.Start(this);
        var result = await task.ExecuteTaskAsync(queryStatistic, query.CancellationToken);

        IsBroken = false;
        return new QueryResult {Features = result != null ? result.FeatureSet.Features : new List<Graphic>()};
      }
      catch (OperationCanceledException)
      {
        return new QueryResult {Canceled = true};
      }
      catch (Exception ex)
      {
        IsBroken = true;
        return new QueryResult {Canceled = true, Error = ex};
      }
      finally
      {
        query.Completed();
      }
    }

    /// <summary>
    /// The count request returns only a number, which is wrapped in one graphic with a "Count"
    /// attribute; a null response gives an empty result and leaves IsBroken unchanged.
    /// </summary>
    private async Task<QueryResult> ExecuteFeatureLayerCount(Query query, string filter)
    {
      var statistic = new Client.Tasks.Query
      {
        Where = AggregateWhereClause(query, filter),
        Geometry = query.SpatialFilter
      };

      try
      {
        var task = new QueryTask(FeatureLayer.Url);
        query.Start(this);
        var result = await task.ExecuteCountTaskAsync(statistic, query.CancellationToken);
        if (result == null) 
          return (new QueryResult());

        IsBroken = false;
        var graphic = new Graphic();
        graphic.Attributes["Count"] = result.Count;
        return (new QueryResult {Features = new List<Graphic> {graphic}});
      }
      catch (OperationCanceledException)
      {
        return (new QueryResult { Canceled = true });
      }
      catch (Exception ex)
      {
        IsBroken = true;
        return (new QueryResult { Canceled = true, Error = ex });
      }
      finally
      {
        query.Completed();
      }
    }

    /// <summary>
    /// The ids are filtered by the server, and AggregateWhereClause is not used, so neither the
    /// layer's Where nor any filter applies on this path.
    /// </summary>
    protected async Task<QueryResult> ExecuteFeatureLayerQueryObjectIDs(SpatialReference outSpatialReference,
                                                                          int[] objectIDs, Query queryIn)
    {
      var query = queryIn ?? new Query();
      query.Cancel();

      if (!string.IsNullOrEmpty(query.WhereClause))
        throw new Exception("From Client documentation:  other query parameters like Where are ignored.");

      var clientQuery = new Client.Tasks.Query
      {
        ObjectIDs = objectIDs,
        OutFields = GetOutFields(query),
        ReturnGeometry = query.ReturnGeometry,
        Geometry = query.SpatialFilter,
        OutSpatialReference = outSpatialReference,
      };

      if (FeatureLayer != null && FeatureLayer.MaxAllowableOffset > 0)
        clientQuery.MaxAllowableOffset = FeatureLayer.MaxAllowableOffset;

      if (!string.IsNullOrEmpty(query.SortField))
        clientQuery.OrderByFields.Add(new OrderByField(query.SortField, query.SortOrder));

      try
      {
        var task = new QueryTask(FeatureLayer.Url);
        task.DisableClientCaching = true;
        query.Start(this);
        var result = await task.ExecuteTaskAsync(clientQuery, query.CancellationToken);

        IsBroken = false;
        return new QueryResult { Features = result != null ? result.FeatureSet.Features : new List<Graphic>() };
      }
      catch (OperationCanceledException)
      {
        return new QueryResult { Canceled = true };
      }
      catch (Exception ex)
      {
        IsBroken = true;
        return new QueryResult { Canceled = true, Error = ex };
      }
      finally
      {
        query.Completed();
      }
    }

    /// <summary>
    /// The parts are combined in the order layer Where, query where clause, filter, each wrapped in
    /// parentheses. For example, "A&gt;1", "B=2" and "C=3" give "((A&gt;1) AND (B=2)) AND (C=3)".
    /// With none of them the clause is "1=1", and with no layer it is empty.
    /// </summary>
    private string AggregateWhereClause(Query query, string filter = "")
    {
      if (FeatureLayer == null)
        return String.Empty;
      
      string whereClause;

      if (!String.IsNullOrEmpty(FeatureLayer.Where))
      {
        whereClause = FeatureLayer.Where;
        if (query != null && !String.IsNullOrEmpty(query.WhereClause))
          whereClause = "(" + whereClause + ") AND (" + query.WhereClause + ")";
        if (!String.IsNullOrEmpty(filter))
          whereClause = "(" + whereClause + ") AND (" + filter + ")";
      }
      else if (query != null && !String.IsNullOrEmpty(query.WhereClause))
      {
        whereClause = query.WhereClause;
        if (!String.IsNullOrEmpty(filter))
          whereClause = "(" + whereClause + ") AND (" + filter + ")";
      }
      else if (!String.IsNullOrEmpty(filter))
      {
        whereClause = filter;
      }
      else
      {
        whereClause = "1=1";
      }

      return whereClause;
    }


    /// <summary>
    /// Only date parameters are substituted, each for the placeholder of its own index. For
    /// example, "d &gt; {0}" with a date at index 0 gets that parameter's clause for the server
    /// type, while other parameter kinds leave their placeholders untouched.
    /// </summary>
    protected static string GetFilter(ESRI.ArcGIS.AppCore.Widgets.Models.Query filter, string serverType = null)
    {
      if (filter == null)
        return "";
      var whereClause = filter.WhereClause;

      // Support parameterized queries by replacing {0} with index 0 from Parameters etc.
      if (filter.Parameters != null && filter.Parameters.Count(parameter => (parameter as DateQueryParameter) != null) > 0)
      {
        for (var i = 0; i < filter.Parameters.Count; i++)
        {
          var dateParameter = filter.Parameters[i] as DateQueryParameter;
          if (dateParameter != null)
          {
            whereClause = whereClause.Replace("{" + i + "}", dateParameter.GetWhereClause(serverType));
          }
        }
      }

      return whereClause;
    }

    /// <summary>
    /// Expects OperationViewModel.Instance to be set. Returns the first map widget listing a source
    /// with the same id, otherwise tries the parent chain upward, and gives null past the top.
    /// </summary>
    internal static MapWidgetViewModel FindMapWidget(DataSource dataSource)
    {
      foreach (var widget in OperationViewModel.Instance.Widgets.OfType<MapWidgetViewModel>())
      {
        var dataSources = widget.DataSources;
        if (dataSources.FirstOrDefault(dS => dS.Id == dataSource.Id) != null)
          return widget;
      }
      return (dataSource.ParentDataSource == null) ? null : DataSource.FindMapWidget(dataSource.ParentDataSource);
    }

    /// <summary>
    /// A built PopupInfo is not stored, so every call without existing popup info returns a new
    /// instance, titled with Name. In it each field is visible exactly when it is editable.
    /// </summary>
    internal PopupInfo GetOrMakePopupInfo()
    {
      if (PopupInfo != null)
        return PopupInfo;

      var fieldInfos = new ObservableCollection<FieldInfo>();
      if (Fields != null)
      {
        foreach (var field in Fields)
        {
          var fieldInfo = new FieldInfo {
            FieldName = field.Name,
            Label = field.GetDisplayName(),
            IsEditable = field.IsEditable(),
            Visible = field.IsEditable(),
            Format = Util.CreateDefaultFieldInfoFormat(field)
          };
          fieldInfos.Add(fieldInfo);
        }
      }

      return (new PopupInfo
      {
        Title = Name,
        FieldInfos = fieldInfos
      });
    }

    #endregion
  }

}
