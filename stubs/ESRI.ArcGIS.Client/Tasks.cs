// Stand-in for the mapping runtime's server tasks: each answers as a server with no data would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.Client.Tasks
{
    public enum GeometryType { Unknown, Point, MultiPoint, Polyline, Polygon, Envelope }
    public enum SortOrder { Ascending, Descending }
    public enum SpatialRelationship { esriSpatialRelIntersects }
    public enum StatisticType { Count, Sum, Min, Max, Average, StandardDeviation }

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
            switch (statisticType?.ToString())
            {
                case "Minimum": case "Min": StatisticType = StatisticType.Min; break;
                case "Maximum": case "Max": StatisticType = StatisticType.Max; break;
                case "StdDev": case "StDev": case "StandardDeviation": StatisticType = StatisticType.StandardDeviation; break;
                default: StatisticType = Enum.TryParse(statisticType?.ToString(), out StatisticType t) ? t : StatisticType.Count; break;
            }
        }
        public string OnStatisticField { get; set; }
        public string OutStatisticFieldName { get; set; }
        public StatisticType StatisticType { get; set; }
    }

    public class RelationshipQuery { }

    public class OutFields : List<string> { }

    public class Query
    {
        public string Where { get; set; }
        public string Text { get; set; }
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

    public class FeatureSet : IEnumerable<Graphic>
    {
        public FeatureSet() { }
        public FeatureSet(IEnumerable<Graphic> features) { Features = features.ToList(); }
        public IList<Graphic> Features { get; set; } = new List<Graphic>();
        public GeometryType GeometryType { get; set; }
        public SpatialReference SpatialReference { get; set; }
        public List<Field> Fields { get; set; }
        public IEnumerator<Graphic> GetEnumerator() => Features.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public string ToJson(bool includeSpatialReference)
        {
            var features = Features.Select(g =>
            {
                var d = new Dictionary<string, object> { { "attributes", g.Attributes } };
                if (g.Geometry != null) d["geometry"] = g.Geometry.ToDictionary(includeSpatialReference);
                return d;
            }).ToArray();
            var set = new Dictionary<string, object> { { "features", features } };
            if (includeSpatialReference && SpatialReference != null) set["spatialReference"] = new Dictionary<string, object> { { "wkid", SpatialReference.WKID } };
            return Geometry.Geometry.Json.Serialize(set);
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
        public string Token { get; set; }
        public bool DisableClientCaching { get; set; }
        public IDictionary<string, string> CustomParameters { get; } = new Dictionary<string, string>();
        protected static Task<T> Answer<T>(T value, CancellationToken token) =>
            token.IsCancellationRequested ? Task.FromCanceled<T>(token) : Task.FromResult(value);
    }

    public class QueryTask : TaskBase
    {
        public QueryTask() { }
        public QueryTask(string url) : base(url) { }
        public Query CreateValidDefaultQuery() => new Query { Where = "1=1", ReturnGeometry = true, OutFields = { "*" } };
        public Task<QueryTaskResult> ExecuteTaskAsync(Query query, CancellationToken cancellationToken = default(CancellationToken)) => Answer(new QueryTaskResult(), cancellationToken);
        public Task<CountResult> ExecuteCountTaskAsync(Query query, CancellationToken cancellationToken = default(CancellationToken)) => Answer(new CountResult(), cancellationToken);
        public void CancelAsync() { }
    }

    public class AddressCandidate
    {
        public string Address { get; set; }
        public MapPoint Location { get; set; }
        public double Score { get; set; }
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
        public Envelope Extent { get; set; }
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
        public Task<AddressToLocationsResult> AddressToLocationsTaskAsync(AddressToLocationsParameters parameters, CancellationToken cancellationToken) => Answer(new AddressToLocationsResult(), cancellationToken);
        public Task<LocatorTaskFindResult> FindTaskAsync(LocatorFindParameters parameters, CancellationToken cancellationToken) => Answer(new LocatorTaskFindResult(), cancellationToken);
        public Task<LocatorServiceInfo> GetServiceInfoTaskAsync() => Task.FromResult(new LocatorServiceInfo());
        public Task<LocationToAddressResult> LocationToAddressTaskAsync(MapPoint location, double distance, CancellationToken cancellationToken) =>
            cancellationToken.IsCancellationRequested ? Task.FromCanceled<LocationToAddressResult>(cancellationToken)
            : Task.FromException<LocationToAddressResult>(new InvalidOperationException("Unable to find address for the specified location."));
    }

    public class SimplifyResult
    {
        public IList<Graphic> Results { get; set; }
    }

    public class GeometryService : TaskBase
    {
        public GeometryService() { }
        public GeometryService(string url) : base(url) { }
        public bool AutoNormalize { get; set; }
        public Task<SimplifyResult> SimplifyTaskAsync(IEnumerable<Graphic> graphics) =>
            Task.FromResult(new SimplifyResult { Results = graphics.Select(g => new Graphic { Geometry = g.Geometry?.Clone() }).ToList() });
    }
}
