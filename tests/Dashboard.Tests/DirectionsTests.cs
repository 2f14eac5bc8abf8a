/*
 * Drives the directions tool's from-and-to flow against a local portal whose self description
 * names a route helper service. It checks the route solve request that the flow sends, and how the
 * tool shows either the answer or the service's refusal. RoutePortal answers the portal self and
 * route solve paths itself and hands every other path to TestPortal.Answer. RouteFromTo points the
 * portal at the listener, signs in anonymously and sets both stops.
 */
using System.Linq;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.MapTools.Directions;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.Client.Geometry;
using Xunit;

namespace Dashboard.Tests
{
    // The directions tool as the "directions from" and "directions to" feature actions drive it (the actions themselves
    // find their map through MapWidgetViewModel, which Mono can't load): a portal on 127.0.0.1 names its route service.
    [Collection("Portal")]
    public class DirectionsTests
    {
        private static PortalListener RoutePortal(string solveAnswer)
        {
            // The variable is declared before it is assigned so the handler lambda can read
            // listener.Url; the handler only runs on requests, after construction has finished.
            PortalListener listener = null;
            listener = new PortalListener((request, body, response) =>
            {
                switch (request.Url.AbsolutePath)
                {
                    case "/sharing/rest/portals/self":
                        // The route URL is built from the listener's own address, so the tool's
                        // solve request comes back to this listener at /route/solve.
                        return "{\"id\":\"org1\",\"helperServices\":{\"route\":{\"url\":\"" + listener.Url + "route\"}}}";
                    case "/route/solve":
                        return solveAnswer;
                }
                // Other paths fall to the shared portal answers, which may return null for a path
                // neither knows.
                return TestPortal.Answer(request, body, listener.Url);
            });
            return listener;
        }

        private static async Task<DirectionsViewModel> RouteFromTo(PortalListener listener)
        {
            TestPortal.Use(listener);
            // Portal.Url, set by Use, and HomeUrl both point at the listener before the anonymous
            // sign-in reads the portal.
            Portal.HomeUrl = listener.Url;
            await Portal.SignInAnonymously();
            var tool = new DirectionsViewModel(null, new DirectionsTool { DistanceUnits = DistanceUnits.Miles });
            // As the two actions do, one after the other: clear the result, then set their stop.
            tool.ClearResult();
            await tool.SetFromLocation(new MapPoint(1, 2));
            tool.ClearResult();
            await tool.SetToLocation(new MapPoint(3, 4));
            return tool;
        }

        [Fact]
        public async Task FromAndTo_GiveOneRouteRequestWithBothStops_AndItsDirections()
        {
            using (var listener = RoutePortal("{\"routes\":{\"features\":[{\"geometry\":{\"paths\":[[[1,2],[3,4]]]}}]},\"directions\":[{\"routeName\":\"A - B\"," +
                "\"features\":[{\"attributes\":{\"text\":\"Start at A\",\"length\":0}},{\"attributes\":{\"text\":\"Arrive at B\",\"length\":2.8}}]}]}"))
            {
                var tool = await RouteFromTo(listener);

                // Exactly one solve request is expected, so the two stop settings must produce a
                // single route request holding both stops, not one request per stop.
                var solve = Assert.Single(listener.Requests, r => r.StartsWith("POST /route/solve"));
                // The text after the recorded request's last newline is taken as its form body and
                // split into decoded fields.
                var form = TestPortal.Form(solve.Substring(solve.LastIndexOf('\n') + 1));
                Assert.Contains("\"x\":1,\"y\":2", form["stops"]);
                Assert.Contains("\"x\":3,\"y\":4", form["stops"]);
                // The tool's Miles unit is sent as the service's esriNAUMiles length unit.
                Assert.Equal("esriNAUMiles", form["directionsLengthUnits"]);
                Assert.Equal(new object[] { "Start at A", "Arrive at B" }, tool.Directions.Select(d => d.Attributes["text"]));
                Assert.Null(tool.Error);
            }
        }

        [Fact]
        public async Task RefusedSolve_ShowsTheServicesMessage_AndNoDirections()
        {
            using (var listener = RoutePortal("{\"error\":{\"code\":400,\"message\":\"No route found.\"}}"))
            {
                var tool = await RouteFromTo(listener);

                // The message inside the service's JSON error reaches the tool's Error unchanged.
                Assert.Equal("No route found.", tool.Error);
                Assert.Empty(tool.Directions);
            }
        }
    }
}
