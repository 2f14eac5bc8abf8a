/*
 * A singleton that bridges add-ins and the open operation view. It looks up data sources and map
 * widgets by id on OperationViewModel.Instance and runs add-in queries against those data sources.
 * Activate marks the view active and fires the waiting Initialized handlers once; Deactivate drops
 * the cached map widget proxies so the next view builds fresh ones. Query results go back as
 * dictionaries of features, each with its attributes and json geometry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Addins
{
    /// <summary>
    /// The open operation view as add-ins see it. Add-in messages that arrive while the view is
    /// loading wait for Initialized.
    /// </summary>
    internal class OperationViewProxy
    {
        /// <summary>
        /// Created with the class and shared by every caller.
        /// </summary>
        private static readonly OperationViewProxy _instance = new OperationViewProxy();
        /// <summary>
        /// Maps widget id to proxy; entries are built lazily by GetMapWidgetProxy and kept until
        /// Deactivate.
        /// </summary>
        private readonly Dictionary<string, MapWidgetProxy> _mapWidgetProxies = new Dictionary<string, MapWidgetProxy>();

        public static OperationViewProxy Instance { get { return _instance; } }

        public event EventHandler Initialized;

        public bool IsActive { get; private set; }

        public bool IsLoading { get; set; }

        public void Activate()
        {
            IsActive = true;
            IsLoading = false;
            // Handlers are taken and cleared before they run, so each fires once; one added during
            // the call waits for the next Activate.
            var initialized = Initialized;
            Initialized = null;
            if (initialized != null)
                initialized(this, EventArgs.Empty);
        }

        public void Deactivate()
        {
            IsActive = false;
            // The cached proxies wrap the old view's widgets, so they are dropped.
            _mapWidgetProxies.Clear();
        }

        public Dictionary<string, object> GetDatasource(string dataSourceId)
        {
            // An unknown id throws rather than returning null.
            var dataSource = OperationViewModel.Instance.FindDataSource(dataSourceId);
            if (dataSource == null)
                throw new InvalidOperationException("Datasource not found");
            return new Dictionary<string, object> { { "dataSource", new AddinDatasource(dataSource) } };
        }

        public Dictionary<string, object> GetMapWidget(string mapWidgetId)
        {
            var mapWidget = GetMapWidgetProxy(mapWidgetId);
            // Only the id and name go back; the proxy stays cached for later calls on the same
            // widget.
            return new Dictionary<string, object>
            {
                { "mapWidget", new Dictionary<string, object> { { "id", mapWidget.Id }, { "name", mapWidget.Name } } }
            };
        }

        public MapWidgetProxy GetMapWidgetProxy(string mapWidgetId)
        {
            MapWidgetProxy proxy;
            // A second call with the same id returns the same proxy.
            if (!_mapWidgetProxies.TryGetValue(mapWidgetId, out proxy))
            {
                var mapWidget = OperationViewModel.Instance.FindWidget(mapWidgetId) as MapWidgetViewModel;
                if (mapWidget == null)
                    throw new InvalidOperationException("Map widget not found");
                proxy = new MapWidgetProxy(mapWidget);
                _mapWidgetProxies.Add(mapWidgetId, proxy);
            }
            return proxy;
        }

        /// <summary>
        /// The query of a web map tool or feature action, on the data source its message names.
        /// </summary>
        [AccessData]
        public Task<Dictionary<string, object>> ExecuteQuery(string dataSourceId, IDictionary<string, object> query)
        {
            // The lookup throws before any query starts, and the query runs without a way to
            // cancel it.
            var dataSource = OperationViewModel.Instance.FindDataSource(dataSourceId);
            if (dataSource == null)
                throw new InvalidOperationException("Datasource not found");
            return ExecuteQuery(dataSource, query, CancellationToken.None);
        }

        /// <summary>
        /// Runs a query an add-in sent as json: "where", "outFields", "returnGeometry", "geometry"
        /// (the spatial filter), and either "objectIds" or "outStatistics". As with the SDK's data
        /// source, a statistic query computes one statistic (the first "statisticType") over each
        /// "onStatisticField".
        /// </summary>
        internal async Task<Dictionary<string, object>> ExecuteQuery(DataSource dataSource, IDictionary<string, object> query, CancellationToken cancellationToken)
        {
            // Keys match regardless of case, so WHERE and where both work; keys that differ only
            // in case make the copy throw, and a null query runs with defaults.
            var request = query != null
                ? new Dictionary<string, object>(query, StringComparer.InvariantCultureIgnoreCase)
                : new Dictionary<string, object>();
            object value;
            var dataSourceQuery = new Query { CancellationToken = cancellationToken };
            if (request.TryGetValue("where", out value))
                dataSourceQuery.WhereClause = value as string;
            // A string isn't taken as a field list even though it is enumerable; each entry's
            // ToString gives a field name.
            if (request.TryGetValue("outFields", out value) && value is IEnumerable && !(value is string))
                dataSourceQuery.Fields = ((IEnumerable)value).Cast<object>().Select(field => field.ToString()).ToArray();
            if (request.TryGetValue("returnGeometry", out value))
                dataSourceQuery.ReturnGeometry = Convert.ToBoolean(value);
            if (request.TryGetValue("geometry", out value) && value != null)
                dataSourceQuery.SpatialFilter = GraphicsLayerProxy.CreateGeometry(value);

            QueryResult result;
            // outStatistics wins over objectIds when both are sent; object ids are converted with
            // Convert.ToInt32, so json numbers read as longs or doubles work.
            if (request.TryGetValue("outStatistics", out value) && value is IEnumerable)
            {
                var statistics = ((IEnumerable)value).OfType<IDictionary<string, object>>().ToList();
                // Only the first entry's statisticType counts, and First throws when no
                // Statistic's description matches it.
                var type = statistics.Select(s => s["statisticType"] as string).FirstOrDefault();
                var statistic = Enum.GetValues(typeof(Statistic)).Cast<Statistic>()
                    .First(s => string.Equals(s.GetDescription(), type, StringComparison.OrdinalIgnoreCase));
                // Example: two entries asking for different statistics on fields A and B compute
                // the first entry's statistic over both A and B.
                dataSourceQuery.Fields = statistics.Select(s => s["onStatisticField"] as string).ToArray();
                result = await dataSource.ExecuteQueryStatistic(statistic, dataSourceQuery);
            }
            else if (request.TryGetValue("objectIds", out value) && value is IEnumerable)
                result = await dataSource.ExecuteQueryObjectIDs(((IEnumerable)value).Cast<object>().Select(Convert.ToInt32).ToArray(), dataSourceQuery);
            else
                result = await dataSource.ExecuteQuery(dataSourceQuery);
            // A canceled result throws its own error, or an OperationCanceledException when it
            // carries none.
            if (result.Canceled)
                throw result.Error ?? new OperationCanceledException();
            // Missing features give an empty list; geometry goes out as json only when the query
            // asked for it and the feature has one.
            return new Dictionary<string, object>
            {
                {
                    "features", (result.Features ?? new List<Graphic>()).Select(feature => new Dictionary<string, object>
                    {
                        { "attributes", feature.Attributes.ToDictionary(a => a.Key, a => a.Value) },
                        { "geometry", feature.Geometry != null && dataSourceQuery.ReturnGeometry ? feature.Geometry.ToJson() : null }
                    }).ToList()
                }
            };
        }
    }
}
