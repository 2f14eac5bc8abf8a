// Stand-in for the mapping runtime's route task: posts a solve request (stops, directions, length units) to the
// route service's url and reads the routes and directions of its answer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.Client.Tasks
{
    public enum esriUnits { esriKilometers, esriMiles }

    public class RouteParameters
    {
        public IEnumerable<Graphic> Stops { get; set; }
        public bool ReturnDirections { get; set; }
        public esriUnits DirectionsLengthUnits { get; set; }
        public SpatialReference OutSpatialReference { get; set; }
    }

    public class DirectionsFeatureSet
    {
        public string RouteName { get; set; }
        public double TotalLength { get; set; }
        public IList<Graphic> Graphics { get; } = new List<Graphic>();
    }

    public class RouteResult
    {
        public IList<Graphic> Routes { get; } = new List<Graphic>();
        public IList<DirectionsFeatureSet> Directions { get; } = new List<DirectionsFeatureSet>();
    }

    public class RouteTask : TaskBase
    {
        public RouteTask(string url) : base(url) { }

        public async Task<RouteResult> SolveTaskAsync(RouteParameters parameters, CancellationToken cancellationToken = default(CancellationToken))
        {
            var stops = new FeatureSet(parameters.Stops ?? Enumerable.Empty<Graphic>());
            var form = new NameValueCollection
            {
                { "f", "json" },
                { "stops", stops.ToJson(true) },
                { "returnRoutes", "true" },
                { "returnDirections", parameters.ReturnDirections ? "true" : "false" },
                { "directionsLengthUnits", parameters.DirectionsLengthUnits == esriUnits.esriMiles ? "esriNAUMiles" : "esriNAUKilometers" }
            };
            if (parameters.OutSpatialReference != null)
                form.Add("outSR", parameters.OutSpatialReference.WKID.ToString());
            if (!string.IsNullOrEmpty(Token))
                form.Add("token", Token);
            foreach (var p in CustomParameters)
                form.Add(p.Key, p.Value);
            string answer;
            using (var client = new WebClient())
            using (cancellationToken.Register(client.CancelAsync))
                answer = Encoding.UTF8.GetString(await client.UploadValuesTaskAsync(new Uri(Url.TrimEnd('/') + "/solve"), "POST", form).ConfigureAwait(false));
            var json = Geometry.Geometry.Json.DeserializeObject(answer) as IDictionary<string, object>;
            if (json == null)
                throw new WebException("The route service gave no answer.");
            if (json.TryGetValue("error", out var error))
                throw new WebException((error as IDictionary<string, object>)?["message"] as string ?? "The route service refused the request.");
            var result = new RouteResult();
            if (json.TryGetValue("routes", out var routes))
                foreach (var graphic in ReadFeatures(routes as IDictionary<string, object>))
                    result.Routes.Add(graphic);
            if (json.TryGetValue("directions", out var directions))
                foreach (IDictionary<string, object> d in (IEnumerable)directions)
                {
                    var set = new DirectionsFeatureSet { RouteName = d.TryGetValue("routeName", out var name) ? name as string : null };
                    if (d.TryGetValue("summary", out var summary) && ((IDictionary<string, object>)summary).TryGetValue("totalLength", out var total))
                        set.TotalLength = Convert.ToDouble(total);
                    foreach (var graphic in ReadFeatures(d))
                        set.Graphics.Add(graphic);
                    result.Directions.Add(set);
                }
            return result;
        }

        static IEnumerable<Graphic> ReadFeatures(IDictionary<string, object> set)
        {
            if (set == null || !set.TryGetValue("features", out var features))
                yield break;
            var sr = set.TryGetValue("spatialReference", out var s) && s is IDictionary<string, object> srJson && srJson.TryGetValue("wkid", out var wkid)
                ? new SpatialReference(Convert.ToInt32(wkid)) : null;
            foreach (IDictionary<string, object> feature in (IEnumerable)features)
            {
                var graphic = new Graphic();
                if (feature.TryGetValue("geometry", out var geometry))
                {
                    graphic.Geometry = Geometry.Geometry.FromDictionary(geometry as IDictionary<string, object>);
                    if (graphic.Geometry != null && graphic.Geometry.SpatialReference == null)
                        graphic.Geometry.SpatialReference = sr;
                }
                if (feature.TryGetValue("attributes", out var attributes))
                    foreach (var a in (IDictionary<string, object>)attributes)
                        graphic.Attributes[a.Key] = a.Value;
                yield return graphic;
            }
        }
    }
}
