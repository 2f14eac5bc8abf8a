// Stand-in for the mapping runtime's server tasks: query, locator and geometry service (simplify, intersect, project) requests
// sent to the task's url, their answers read; an error answer is an error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.Client.Tasks
{
    public enum GeometryType { Unknown, Point, MultiPoint, Polyline, Polygon, Envelope }
    public enum SortOrder { Ascending, Descending }
    /// <summary>
    /// Only intersects is offered here; the runtime's enum also has contains, crosses, overlaps,
    /// touches, within and other relations, each sent as spatialRel.
    /// </summary>
    public enum SpatialRelationship { esriSpatialRelIntersects }

    public class OrderByField
    {
        public OrderByField(string fieldName, Enum sortOrder)
        {
            FieldName = fieldName;
            SortOrder = sortOrder?.ToString() == "Descending" ? SortOrder.Descending : SortOrder.Ascending;
        }
        public string FieldName { get; set; }
        public SortOrder SortOrder { get; set; }
    }

    public class OutStatistic
    {
        public OutStatistic(string onStatisticField, string outStatisticFieldName, Enum statisticType)
        {
            OnStatisticField = onStatisticField;
            OutStatisticFieldName = outStatisticFieldName;
            // Names are matched by their text, and any other name, variance among them, becomes
            // count, whereas the runtime sends its variance statistic as var.
            switch (statisticType?.ToString().ToLowerInvariant())
            {
                case "minimum": case "min": StatisticType = "min"; break;
                case "maximum": case "max": StatisticType = "max"; break;
                case "average": case "avg": StatisticType = "avg"; break;
                case "stddev": case "standarddeviation": StatisticType = "stddev"; break;
                case "sum": StatisticType = "sum"; break;
                default: StatisticType = "count"; break;
            }
        }
        internal string OnStatisticField { get; }
        internal string OutStatisticFieldName { get; }
        internal string StatisticType { get; }
    }

    /// <summary>
    /// Empty here; the runtime's relationship query carries the relationship id, the object ids and
    /// the out fields.
    /// </summary>
    public class RelationshipQuery { }

    public class OutFields : List<string> { }

    public class Query
    {
        public string Where { get; set; }
        public Geometry.Geometry Geometry { get; set; }
        public SpatialRelationship SpatialRelationship { get; set; }
        public OutFields OutFields { get; set; } = new OutFields();
        public bool ReturnGeometry { get; set; }
        public double MaxAllowableOffset { get; set; }
        public SpatialReference OutSpatialReference { get; set; }
        public int[] ObjectIDs { get; set; }
        public List<OrderByField> OrderByFields { get; } = new List<OrderByField>();
        public List<OutStatistic> OutStatistics { get; } = new List<OutStatistic>();
    }

    public class FeatureSet
    {
        public FeatureSet() { }
        public FeatureSet(IEnumerable<Graphic> features) { Features = features.ToList(); }
        public IList<Graphic> Features { get; set; } = new List<Graphic>();
        public string ToJson(bool includeSpatialReference)
        {
            // Only a features array is written, with each geometry holding its own spatial
            // reference when asked. The runtime's JSON also names the geometry type and the set's
            // spatial reference.
            var features = Features.Select(g =>
            {
                var d = new Dictionary<string, object> { { "attributes", g.Attributes } };
                if (g.Geometry != null) d["geometry"] = g.Geometry.ToDictionary(includeSpatialReference);
                return d;
            }).ToArray();
            return Geometry.Geometry.Json.Serialize(new Dictionary<string, object> { { "features", features } });
        }
    }

    public class QueryTaskResult
    {
        public FeatureSet FeatureSet { get; set; } = new FeatureSet();
    }

    public class CountResult
    {
        public int Count { get; set; }
    }

    public abstract class TaskBase
    {
        protected TaskBase() { }
        protected TaskBase(string url) { Url = url; }
        public string Url { get; set; }
        public bool DisableClientCaching { get; set; }
        public IDictionary<string, string> CustomParameters { get; } = new Dictionary<string, string>();

        // A json request to the task's url (and operation), with its token and custom parameters.
        internal Task<IDictionary<string, object>> Send(string operation, Dictionary<string, string> parameters, bool post, CancellationToken cancellationToken)
        {
            foreach (var p in CustomParameters) parameters[p.Key] = p.Value;
            if (DisableClientCaching) parameters["_ts"] = DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture);
            return Rest.Json(operation == null ? Url : Url.TrimEnd('/') + "/" + operation, parameters, post, null, cancellationToken);
        }

        internal static string Json(object value) => Geometry.Geometry.Json.Serialize(value);
        internal static string Sr(SpatialReference sr) => sr == null ? null : sr.WKID != 0 ? sr.WKID.ToString(CultureInfo.InvariantCulture) : Json(new Dictionary<string, object> { { "wkt", sr.WKT } });
        /// <summary>
        /// Anything other than a point, polyline or polygon, a null geometry too, is typed as an
        /// envelope, where the REST API and the runtime name a multipoint esriGeometryMultipoint.
        /// </summary>
        internal static string TypeOf(Geometry.Geometry g) => g is MapPoint ? "esriGeometryPoint" : g is Polyline ? "esriGeometryPolyline" : g is Polygon ? "esriGeometryPolygon" : "esriGeometryEnvelope";
        internal static string Point(MapPoint p) => Json(p.ToDictionary(true));

        internal static Graphic ReadGraphic(IDictionary<string, object> d, SpatialReference sr)
        {
            var g = new Graphic { Geometry = Geometry.Geometry.FromDictionary(d.Obj("geometry")) };
            if (g.Geometry != null && g.Geometry.SpatialReference == null) g.Geometry.SpatialReference = sr;
            var attributes = d.Obj("attributes");
            if (attributes != null) foreach (var a in attributes) g.Attributes[a.Key] = a.Value;
            return g;
        }

        internal static SpatialReference ReadSr(IDictionary<string, object> d) =>
            d == null ? null : d.ContainsKey("wkid") ? new SpatialReference((int)d.Num("wkid")) : new SpatialReference(d.Str("wkt"));
    }

    public class QueryTask : TaskBase
    {
        public QueryTask() { }
        public QueryTask(string url) : base(url) { }
        public Query CreateValidDefaultQuery() => new Query { Where = "1=1", ReturnGeometry = true, OutFields = { "*" } };
        CancellationTokenSource _running = new CancellationTokenSource();

        public async Task<QueryTaskResult> ExecuteTaskAsync(Query query, CancellationToken cancellationToken = default(CancellationToken))
        {
            var answer = await Run(Parameters(query), cancellationToken).ConfigureAwait(false);
            var sr = ReadSr(answer.Obj("spatialReference"));
            return new QueryTaskResult
            {
                FeatureSet = new FeatureSet(answer.List("features").Select(f => ReadGraphic(f, sr)))
            };
        }

        public async Task<CountResult> ExecuteCountTaskAsync(Query query, CancellationToken cancellationToken = default(CancellationToken))
        {
            var parameters = Parameters(query);
            parameters["returnCountOnly"] = "true";
            return new CountResult { Count = (int)(await Run(parameters, cancellationToken).ConfigureAwait(false)).Num("count") };
        }

        // Cancels the requests running.
        public void CancelAsync()
        {
            var running = Interlocked.Exchange(ref _running, new CancellationTokenSource());
            running.Cancel();
        }

        async Task<IDictionary<string, object>> Run(Dictionary<string, string> parameters, CancellationToken cancellationToken)
        {
            using (var both = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _running.Token))
            {
                try { return await Send("query", parameters, true, both.Token).ConfigureAwait(false); }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
            }
        }

        static Dictionary<string, string> Parameters(Query query)
        {
            var p = new Dictionary<string, string>
            {
                { "where", query.Where }, { "returnGeometry", query.ReturnGeometry ? "true" : "false" },
                { "outFields", query.OutFields.Count > 0 ? string.Join(",", query.OutFields) : null }, { "outSR", Sr(query.OutSpatialReference) },
                { "objectIds", query.ObjectIDs == null ? null : string.Join(",", query.ObjectIDs) },
                { "orderByFields", query.OrderByFields.Count == 0 ? null : string.Join(",", query.OrderByFields.Select(o => o.FieldName + (o.SortOrder == SortOrder.Descending ? " DESC" : " ASC"))) },
            };
            if (query.MaxAllowableOffset > 0) p["maxAllowableOffset"] = query.MaxAllowableOffset.ToString(CultureInfo.InvariantCulture);
            if (query.Geometry != null)
            {
                p["geometry"] = Json(query.Geometry.ToDictionary(true));
                p["geometryType"] = TypeOf(query.Geometry);
                p["spatialRel"] = query.SpatialRelationship.ToString();
            }
            if (query.OutStatistics.Count > 0)
                p["outStatistics"] = Json(query.OutStatistics.Select(s => new Dictionary<string, object>
                {
                    { "statisticType", s.StatisticType }, { "onStatisticField", s.OnStatisticField }, { "outStatisticFieldName", s.OutStatisticFieldName }
                }).ToArray());
            return p;
        }
    }

    public class AddressCandidate
    {
        public string Address { get; set; }
        public MapPoint Location { get; set; }
        public Dictionary<string, object> Attributes { get; set; } = new Dictionary<string, object>();
    }

    public class AddressToLocationsParameters
    {
        public Dictionary<string, string> Address { get; } = new Dictionary<string, string>();
        public SpatialReference OutSpatialReference { get; set; }
        public MapPoint Location { get; set; }
        public double Distance { get; set; }
        public List<string> OutFields { get; } = new List<string>();
    }

    public class AddressToLocationsResult
    {
        public IList<AddressCandidate> Results { get; set; } = new List<AddressCandidate>();
    }

    public class LocatorFindParameters
    {
        public string Text { get; set; }
        public SpatialReference OutSpatialReference { get; set; }
        public int MaxLocations { get; set; }
        public MapPoint Location { get; set; }
        public double Distance { get; set; }
        public IList<string> OutFields { get; } = new List<string>();
    }

    public class Location
    {
        public string Name { get; set; }
        public Graphic Graphic { get; set; }
    }

    public class LocatorFindResult
    {
        public List<Location> Locations { get; set; } = new List<Location>();
    }

    public class LocatorTaskFindResult
    {
        public LocatorFindResult Result { get; set; } = new LocatorFindResult();
    }

    public class LocationToAddressResult
    {
        public AddressCandidate Address { get; set; }
    }

    public class LocatorServiceInfo
    {
        public Field SingleLineAddressField { get; set; }
    }

    public class Locator : TaskBase
    {
        public Locator() { }
        public Locator(string url) : base(url) { }
        static AddressCandidate Candidate(IDictionary<string, object> c, SpatialReference sr)
        {
            var location = Geometry.Geometry.FromDictionary(c.Obj("location")) as MapPoint;
            if (location != null && location.SpatialReference == null) location.SpatialReference = sr;
            return new AddressCandidate { Address = c.Str("address"), Location = location, Attributes = c.Obj("attributes") as Dictionary<string, object> ?? new Dictionary<string, object>() };
        }

        public async Task<AddressToLocationsResult> AddressToLocationsTaskAsync(AddressToLocationsParameters parameters, CancellationToken cancellationToken)
        {
            var p = parameters.Address.ToDictionary(a => a.Key, a => a.Value);
            p["outSR"] = Sr(parameters.OutSpatialReference);
            if (parameters.Location != null) { p["location"] = Point(parameters.Location); p["distance"] = parameters.Distance.ToString(CultureInfo.InvariantCulture); }
            if (parameters.OutFields.Count > 0) p["outFields"] = string.Join(",", parameters.OutFields);
            var answer = await Send("findAddressCandidates", p, false, cancellationToken).ConfigureAwait(false);
            var sr = ReadSr(answer.Obj("spatialReference"));
            return new AddressToLocationsResult { Results = answer.List("candidates").Select(c => Candidate(c, sr)).ToList() };
        }

        public async Task<LocatorTaskFindResult> FindTaskAsync(LocatorFindParameters parameters, CancellationToken cancellationToken)
        {
            var p = new Dictionary<string, string> { { "text", parameters.Text }, { "outSR", Sr(parameters.OutSpatialReference) }, { "maxLocations", parameters.MaxLocations.ToString(CultureInfo.InvariantCulture) } };
            if (parameters.Location != null) p["location"] = Point(parameters.Location);
            if (parameters.Distance > 0) p["distance"] = parameters.Distance.ToString(CultureInfo.InvariantCulture);
            if (parameters.OutFields.Count > 0) p["outFields"] = string.Join(",", parameters.OutFields);
            var answer = await Send("find", p, false, cancellationToken).ConfigureAwait(false);
            var sr = ReadSr(answer.Obj("spatialReference"));
            return new LocatorTaskFindResult
            {
                Result = new LocatorFindResult
                {
                    Locations = answer.List("locations").Select(l => new Location { Name = l.Str("name"), Graphic = ReadGraphic(l.Obj("feature"), sr) }).ToList()
                }
            };
        }

        public async Task<LocatorServiceInfo> GetServiceInfoTaskAsync()
        {
            // Only singleLineAddressField is read from the service's description; the runtime's
            // service info also lists the address and candidate fields and the spatial reference.
            var field = (await Send(null, new Dictionary<string, string>(), false, CancellationToken.None).ConfigureAwait(false)).Obj("singleLineAddressField");
            return new LocatorServiceInfo { SingleLineAddressField = field == null ? null : FeatureService.FeatureLayerInfo.ReadField(field) };
        }

        public async Task<LocationToAddressResult> LocationToAddressTaskAsync(MapPoint location, double distance, CancellationToken cancellationToken)
        {
            var answer = await Send("reverseGeocode", new Dictionary<string, string> { { "location", Point(location) }, { "distance", distance.ToString(CultureInfo.InvariantCulture) } }, false, cancellationToken).ConfigureAwait(false);
            var address = answer.Obj("address");
            var point = Geometry.Geometry.FromDictionary(answer.Obj("location")) as MapPoint;
            return new LocationToAddressResult
            {
                Address = new AddressCandidate
                {
                    Address = address.Str("Match_addr") ?? address.Str("Address"), Location = point,
                    Attributes = address as Dictionary<string, object> ?? new Dictionary<string, object>()
                }
            };
        }
    }

    public class SimplifyResult
    {
        public IList<Graphic> Results { get; set; }
    }

    public class GeometryService : TaskBase
    {
        public GeometryService() { }
        public GeometryService(string url) : base(url) { }
        /// <summary>
        /// Never read here, so geometries are always sent as given, while the runtime normalizes
        /// geometries that cross the dateline before sending when this is set.
        /// </summary>
        public bool AutoNormalize { get; set; }
        static string Geometries(IList<Graphic> graphics) => Json(new Dictionary<string, object>
        {
            { "geometryType", TypeOf(graphics.Select(g => g.Geometry).FirstOrDefault()) }, { "geometries", graphics.Select(g => g.Geometry.ToDictionary(false)).ToArray() }
        });

        // The geometries in their spatial reference (sr, or inSR when projected to outSr), the answer's geometries in outSr or theirs.
        async Task<SimplifyResult> Run(string operation, IList<Graphic> graphics, Dictionary<string, string> parameters, SpatialReference outSr = null)
        {
            var sr = graphics.Select(g => g.Geometry?.SpatialReference).FirstOrDefault(s => s != null);
            parameters["geometries"] = Geometries(graphics);
            parameters[outSr == null ? "sr" : "inSR"] = Sr(sr);
            var answer = await Send(operation, parameters, true, CancellationToken.None).ConfigureAwait(false);
            return new SimplifyResult { Results = answer.List("geometries").Select(g => ReadGraphic(new Dictionary<string, object> { { "geometry", g } }, outSr ?? sr)).ToList() };
        }

        public Task<SimplifyResult> SimplifyTaskAsync(IEnumerable<Graphic> graphics) => Run("simplify", graphics.ToList(), new Dictionary<string, string>());

        public Task<SimplifyResult> IntersectTaskAsync(IEnumerable<Graphic> graphics, ESRI.ArcGIS.Client.Geometry.Geometry geometry) =>
            Run("intersect", graphics.ToList(), new Dictionary<string, string>
            {
                { "geometry", Json(new Dictionary<string, object> { { "geometryType", TypeOf(geometry) }, { "geometry", geometry.ToDictionary(false) } }) }
            });

        public Task<SimplifyResult> ProjectTaskAsync(IEnumerable<Graphic> graphics, SpatialReference outSpatialReference) =>
            Run("project", graphics.ToList(), new Dictionary<string, string> { { "outSR", Sr(outSpatialReference) } }, outSpatialReference);
    }
}
