/*
 * Checks how measuring turns map geometry into metres. For area, a polygon in a projected
 * coordinate system is sent to the portal's geometry service to be projected, and the area is
 * taken from the result. The test serves a fake portal whose self description points its geometry
 * helper back at the same listener. For length, Util.CalculateLengthMeters is reached by
 * reflection: it measures along the ellipsoid for the web mercator reference and does a plane
 * length with unit conversion for feet. The Portal collection keeps these tests from running
 * alongside others that change Portal's static state.
 */
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Mapping.MapTools.Measure;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Toolkit;
using Xunit;

namespace Dashboard.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so shared Portal state is not changed
    /// underneath them.
    /// </summary>
    [Collection("Portal")]
    public class AppCoreMeasureTests
    {
        private static PointCollection Points(params double[] xy)
        {
            var points = new PointCollection();
            // Reads the values as x, y pairs; an odd count would index past the end.
            for (int i = 0; i < xy.Length; i += 2)
                points.Add(new MapPoint(xy[i], xy[i + 1]));
            return points;
        }

        private static double Length(Polyline line, MapUnits units)
        {
            return (double)AppCore.Call(AppCore.Type("Infrastructure.Common.Util"), "CalculateLengthMeters", line, units);
        }

        [Fact]
        public async Task Area_OnAMapInFeet_IsMeasuredInTheEqualAreaProjectionOfThePortalsGeometryService()
        {
            // The portal's geometry service answers with a rectangle of 1000 m by 2000 m in the equal-area projection.
            PortalListener listener = null;
            // The handler reads listener.Url only when a request arrives, which is after the using
            // statement has assigned the variable. The self answer points the geometry helper at
            // this listener's /geometry path, and a project request gets a fixed 1000 by 2000
            // rectangle.
            using (listener = new PortalListener((request, body, response) =>
                request.Url.AbsolutePath == "/sharing/rest/portals/self" ? "{\"id\":\"org1\",\"helperServices\":{\"geometry\":{\"url\":\"" + listener.Url + "geometry\"}}}"
                : request.Url.AbsolutePath == "/geometry/project" ? "{\"geometries\":[{\"rings\":[[[0,0],[0,2000],[1000,2000],[1000,0],[0,0]]]}]}"
                : TestPortal.Answer(request, body, listener.Url)))
            {
                TestPortal.Use(listener);
                Portal.HomeUrl = listener.Url;
                // Anonymous sign-in fetches portals/self, where the geometry helper URL comes
                // from.
                await Portal.SignInAnonymously();
                var square = new Polygon { SpatialReference = new SpatialReference(2272) };
                // The ring is given in the map's own units and is only forwarded; the area comes
                // from the rectangle the fake service returns.
                square.Rings.Add(Points(2690000, 230000, 2690000, 236562, 2693281, 236562, 2693281, 230000, 2690000, 230000));
                var calculate = typeof(MeasureViewModel).GetMethod("CalculateAreaSquareMeters", BindingFlags.NonPublic | BindingFlags.Static);

                var area = await (Task<double>)calculate.Invoke(null, new object[] { square });

                // 1000 × 2000 = 2e6 m², compared exactly, so the area is taken straight from the
                // projected ring without further scaling.
                Assert.Equal(2e6, area);
                // A recorded request is "method path", then the Authorization header, then the
                // body, separated by newlines; index 2 is the form body.
                var project = TestPortal.Form(listener.Requests.Single(r => r.StartsWith("POST /geometry/project")).Split('\n')[2]);
                Assert.Equal("2272", project["inSR"]);
                Assert.Equal("54034", project["outSR"]);
                // One corner of the input ring must appear in the posted geometries, written
                // without decimals.
                Assert.Contains("[2693281,236562]", project["geometries"]);
            }
        }

        [Fact]
        public void Distance_OnAWebMercatorMap_IsMeasuredAlongTheEllipsoid()
        {
            // One degree of longitude on the equator is 111.319 km; on the map it is as long.
            var line = new Polyline { SpatialReference = new SpatialReference(102100) };
            // x = 6378137·π/180 ≈ 111319.49 m is the web mercator x for 1° of longitude, which
            // along the equator is also about 111319.49 m on the ellipsoid; the check uses 1
            // decimal place.
            line.Paths.Add(Points(0, 0, 6378137 * System.Math.PI / 180, 0));

            Assert.Equal(111319.49, Length(line, MapUnits.Meters), 1);
        }

        [Fact]
        public void Distance_OnAMapInFeet_IsThePlaneLengthInMetres()
        {
            // The units MeasureViewModel reads from a map in feet (the map, a WPF control, can't be made under Mono).
            var line = new Polyline { SpatialReference = new SpatialReference(2272) };
            // A 3-4-5 triangle gives a plane length of 500 ft, and 500 × 0.3048 = 152.4 m, checked
            // to 6 decimal places.
            line.Paths.Add(Points(0, 0, 300, 400));

            Assert.Equal(152.4, Length(line, MapUnits.Feet), 6);
        }
    }
}
