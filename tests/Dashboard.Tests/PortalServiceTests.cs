/*
 * Provides a local portal and feature service for the tests, and checks sign-in, opening a
 * dashboard item, reading a secured service with the user's token, and querying features and a
 * statistic. TestPortal.Answer maps each request path to a fixed JSON reply built from the class's
 * own data. Serve wraps Answer in a PortalListener that replies 404 to anything else, and Use
 * resets Portal's static instance and points it at the listener. Tests share the Portal collection
 * so xUnit runs them one at a time, since they all change Portal's static state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Portal;
using Xunit;
using Query = ESRI.ArcGIS.AppCore.Widgets.Query;

namespace Dashboard.Tests
{
    // A portal and a feature service on 127.0.0.1 answering from their own data: the user tester (password secret, a
    // publisher), the operation view item view1, and a layer of three parcels.
    internal static class TestPortal
    {
        /// <summary>
        /// The view data comes from AppCore.SaveObject, so reading it back tests the reader against
        /// the writer's own format: no add-ins and one map widget, map1, showing web-map.
        /// </summary>
        public static readonly string ViewData = AppCore.SaveObject(new OperationView { AddInIds = new string[0], Widgets = new Widget[] { new MapWidget { Id = "map1", MapId = "web-map" } } });

        /// <summary>
        /// A point layer whose object id field is OBJECTID, with a string NAME and an integer POP,
        /// the fields the query answers fill.
        /// </summary>
        private const string Layer = "{\"id\":0,\"name\":\"Parcels\",\"geometryType\":\"esriGeometryPoint\",\"objectIdField\":\"OBJECTID\",\"fields\":[" +
            "{\"name\":\"OBJECTID\",\"type\":\"esriFieldTypeOID\"},{\"name\":\"NAME\",\"type\":\"esriFieldTypeString\"},{\"name\":\"POP\",\"type\":\"esriFieldTypeInteger\"}]}";

        /// <summary>
        /// Each row holds OBJECTID, NAME, POP, x and y, in the order the feature format string in
        /// Answer uses them as {0} to {4}.
        /// </summary>
        private static readonly object[][] Parcels = { new object[] { 1, "North", 100, 1.0, 2.0 }, new object[] { 2, "Mill", 200, 3.0, 4.0 }, new object[] { 3, "Quay", 300, 5.0, 6.0 } };

        public static Dictionary<string, string> Form(string text)
        {
            // The text is split on & and then at the first = only, so a value holding = stays
            // whole. A + in a value becomes a space before unescaping, and a key with no = maps to
            // an empty string; for example, a=1&b=x%3Dy+z gives a as 1 and b as "x=y z". Duplicate
            // keys make ToDictionary throw.
            return text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
        }

        public static PortalListener Serve()
        {
            PortalListener listener = null;
            // The lambda reads listener only when a request arrives, after the assignment; a null
            // answer becomes a 404 JSON error.
            listener = new PortalListener((request, body, response) => Answer(request, body, listener.Url) ?? NotFound(response));
            return listener;
        }

        private static string NotFound(HttpListenerResponse response)
        {
            response.StatusCode = 404;
            return "{\"error\":{\"code\":404,\"message\":\"Not found.\"}}";
        }

        // The portal's and the service's answer to the request, or null when it has none.
        public static string Answer(HttpListenerRequest request, string body, string url)
        {
            var root = url.TrimEnd('/');
            // POST fields come from the body and GET fields from the query string, so the token is
            // found for both verbs; token stays null when the request has none.
            var form = Form(request.HttpMethod == "POST" ? body : request.Url.Query.TrimStart('?'));
            string token;
            form.TryGetValue("token", out token);
            switch (request.Url.AbsolutePath.TrimEnd('/'))
            {
                case "/sharing/rest/info":
                    // Announces token security with a token endpoint on this same listener, so
                    // sign-in requests come back here.
                    return "{\"owningSystemUrl\":\"" + root + "\",\"authInfo\":{\"isTokenBasedSecurity\":true,\"tokenServicesUrl\":\"" + root + "/sharing/rest/generateToken\"}}";
                case "/sharing/rest/generateToken":
                    // Only the expected username and password get tok1, whose expires value is one
                    // hour ahead in milliseconds since the Unix epoch; anything else gets a 400
                    // error.
                    return form["username"] == "tester" && form["password"] == "secret"
                        ? "{\"token\":\"tok1\",\"expires\":" + (long)(DateTime.UtcNow.AddHours(1) - new DateTime(1970, 1, 1)).TotalMilliseconds + "}"
                        : "{\"error\":{\"code\":400,\"message\":\"Unable to generate token.\",\"details\":[\"Invalid username or password.\"]}}";
                case "/sharing/rest":
                    return "{\"currentVersion\":\"6.1\"}";
                case "/sharing/rest/portals/self":
                    // The user block is added only when the request carries tok1, so the portal
                    // looks anonymous until sign-in has worked.
                    return "{\"id\":\"org1\",\"name\":\"Test org\",\"portalName\":\"Test portal\"" +
                        (token == "tok1" ? ",\"user\":{\"username\":\"tester\",\"fullName\":\"Tess Ter\",\"role\":\"org_publisher\"}" : "") + "}";
                case "/sharing/rest/content/items/view1":
                    return "{\"id\":\"view1\",\"title\":\"Ops view\",\"type\":\"Operation View\",\"owner\":\"tester\",\"access\":\"org\"}";
                case "/sharing/rest/content/items/view1/data":
                    return ViewData;
                case "/arcgis/rest/services/Parcels/FeatureServer/0":
                    return Layer;
                case "/arcgis/rest/services/Parcels/FeatureServer/0/query":
                    string statistics;
                    // A query with outStatistics is answered only for a sum on POP, giving 100 +
                    // 200 + 300 = 600; any other statistic gets a 400 error.
                    if (form.TryGetValue("outStatistics", out statistics))
                        return statistics.Contains("\"statisticType\":\"sum\"") && statistics.Contains("\"onStatisticField\":\"POP\"")
                            ? "{\"features\":[{\"attributes\":{\"POP\":" + Parcels.Sum(p => (int)p[2]) + "}}]}"
                            : "{\"error\":{\"code\":400,\"message\":\"Unsupported statistic.\"}}";
                    // Otherwise every parcel is returned, whatever the where clause or fields.
                    // Invariant culture keeps x and y free of a local decimal comma, and the
                    // doubled braces write literal braces, so the second parcel gives x 3 and y 4.
                    return "{\"geometryType\":\"esriGeometryPoint\",\"spatialReference\":{\"wkid\":4326},\"features\":[" + string.Join(",", Parcels.Select(p =>
                        string.Format(System.Globalization.CultureInfo.InvariantCulture, "{{\"attributes\":{{\"OBJECTID\":{0},\"NAME\":\"{1}\",\"POP\":{2}}},\"geometry\":{{\"x\":{3},\"y\":{4}}}}}", p))) + "]}";
            }
            // Null tells the caller there is no answer: Serve turns it into a 404, and the other
            // tests' handlers give their own replies.
            return null;
        }

        // Points the portal at the listener, with no portal read yet and token sign-in.
        public static void Use(PortalListener listener)
        {
            // The field is private and static, so it is reset by reflection; tests in the Portal
            // collection share it, so each one clears it first.
            typeof(Portal).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // The sharing/rest/ base matches the paths that Answer serves.
            Portal.Url = listener.Url + "sharing/rest/";
            Portal.Authentication = PortalAuthentication.Token;
        }
    }

    [Collection("Portal")]
    public class PortalServiceTests
    {
        [Fact]
        public async Task OperationView_IsOpenedFromItsPortalItemAndData()
        {
            using (var listener = TestPortal.Serve())
            {
                TestPortal.Use(listener);
                Assert.True(await Portal.SignIn("tester", "secret", false));

                // As MainViewModel.LoadOperationView reads it; the data is then read as OperationViewModel.LoadOperationView
                // does (that type holds WPF fields, which Mono can't load).
                var item = await PortalItemViewModel.GetItemAndData("view1");
                // item.Data is the ViewData text the listener served, read back into an
                // OperationView.
                var view = (OperationView)AppCore.ReadObject(typeof(OperationView), item.Data);

                Assert.Equal("Ops view", item.Title);
                Assert.Equal(ItemType.OperationView, item.Type);
                Assert.Equal("web-map", Assert.IsType<MapWidget>(Assert.Single(view.Widgets)).MapId);
                // This proves the data was fetched with the signed-in user's token in its query
                // string.
                Assert.Contains(listener.Requests, r => r.StartsWith("GET /sharing/rest/content/items/view1/data?token=tok1"));
            }
        }

        [Fact]
        public async Task SecuredServiceDescription_IsReadWithTheSignedInUsersToken()
        {
            PortalListener listener = null;
            // Paths that Answer doesn't know, here the map service, get a service description only
            // when the query string holds tok1, and a 499 Token Required error otherwise.
            using (listener = new PortalListener((request, body, response) => TestPortal.Answer(request, body, listener.Url) ??
                (request.QueryString["token"] == "tok1" ? "{\"mapName\":\"Quays\",\"layers\":[]}" : "{\"error\":{\"code\":499,\"message\":\"Token Required\"}}")))
            {
                TestPortal.Use(listener);
                Assert.True(await Portal.SignIn("tester", "secret", false));

                // The service lies outside sharing/rest, so the title is read only if the
                // signed-in token is added to this request as well.
                var service = await FeatureService.GetServiceInfo(listener.Url + "arcgis/rest/services/Quays/MapServer");

                Assert.Equal("Quays", service.Title);
            }
        }

        [Fact]
        public async Task FeatureServiceDataSource_QueriesTheServicesFeaturesAndStatistic()
        {
            using (var listener = TestPortal.Serve())
            {
                // Use is not called here: the layer description and its queries are served without
                // any token.
                var source = new FeatureServiceDataSource { Url = listener.Url + "arcgis/rest/services/Parcels/FeatureServer/0" };
                Assert.True(await source.Initialize());

                var features = await source.ExecuteQuery(new Query { Fields = new[] { "NAME", "POP" }, ReturnGeometry = true });
                // Naming POP with Sum matches the only statistic Answer accepts, so the reply
                // carries 600.
                var sum = await source.ExecuteQueryStatistic(Statistic.Sum, new Query { Fields = new[] { "POP" } });

                Assert.Null(features.Error);
                Assert.Equal(new object[] { "North", "Mill", "Quay" }, features.Features.Select(f => f.Attributes["NAME"]));
                Assert.Equal(3.0, Assert.IsType<MapPoint>(features.Features[1].Geometry).X);
                // Convert.ToInt32 accepts whichever numeric type the JSON reader gave the value.
                Assert.Equal(600, Convert.ToInt32(Assert.Single(sum.Features).Attributes["POP"]));
            }
        }
    }
}
