// Stand-in for the mapping runtime's route task: posts a solve request (stops, directions, length units) to the
// route service's url and reads the routes and directions of its answer.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.Client.Tasks
{
    /// <summary>
    /// This stub's enum has only kilometers and miles, unlike the runtime's esriUnits, which lists
    /// many more length units.
    /// </summary>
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
            var form = new Dictionary<string, string>
            {
                { "stops", new FeatureSet(parameters.Stops ?? Enumerable.Empty<Graphic>()).ToJson(true) },
                { "returnRoutes", "true" },
                { "returnDirections", parameters.ReturnDirections ? "true" : "false" },
                { "directionsLengthUnits", parameters.DirectionsLengthUnits == esriUnits.esriMiles ? "esriNAUMiles" : "esriNAUKilometers" },
                { "outSR", Sr(parameters.OutSpatialReference) }
            };
            var answer = await Send("solve", form, true, cancellationToken).ConfigureAwait(false);
            var result = new RouteResult();
            var routes = answer.Obj("routes");
            var sr = ReadSr(routes.Obj("spatialReference"));
            foreach (var route in routes.List("features"))
                result.Routes.Add(ReadGraphic(route, sr));
            foreach (var directions in answer.List("directions"))
            {
                var set = new DirectionsFeatureSet();
                foreach (var direction in directions.List("features"))
                    set.Graphics.Add(ReadGraphic(direction, sr));
                result.Directions.Add(set);
            }
            return result;
        }
    }
}
