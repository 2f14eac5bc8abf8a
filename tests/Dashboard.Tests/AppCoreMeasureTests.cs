using System.Reflection;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Mapping.MapTools.Measure;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Toolkit;
using Xunit;

namespace Dashboard.Tests
{
    public class AppCoreMeasureTests
    {
        private static PointCollection Points(params double[] xy)
        {
            var points = new PointCollection();
            for (int i = 0; i < xy.Length; i += 2)
                points.Add(new MapPoint(xy[i], xy[i + 1]));
            return points;
        }

        private static double Length(Polyline line, MapUnits units)
        {
            return (double)AppCore.Call(AppCore.Type("Infrastructure.Common.Util"), "CalculateLengthMeters", line, units);
        }

        [Fact]
        public async Task Area_IsMeasuredInAnEqualAreaProjection()
        {
            // One degree square on the equator: 110.57 km by 111.32 km on the ellipsoid.
            var square = new Polygon { SpatialReference = new SpatialReference(4326) };
            square.Rings.Add(Points(0, 0, 0, 1, 1, 1, 1, 0, 0, 0));
            var calculate = typeof(MeasureViewModel).GetMethod("CalculateAreaSquareMeters", BindingFlags.NonPublic | BindingFlags.Static);

            var area = await (Task<double>)calculate.Invoke(null, new object[] { square });

            Assert.InRange(area, 12.30e9, 12.32e9);
        }

        [Fact]
        public void Distance_OnAWebMercatorMap_IsMeasuredAlongTheEllipsoid()
        {
            // One degree of longitude on the equator is 111.319 km; on the map it is as long.
            var line = new Polyline { SpatialReference = new SpatialReference(102100) };
            line.Paths.Add(Points(0, 0, 6378137 * System.Math.PI / 180, 0));

            Assert.Equal(111319.49, Length(line, MapUnits.Meters), 1);
        }

        [Fact]
        public void Distance_OnAMapInFeet_IsThePlaneLengthInMetres()
        {
            // The units MeasureViewModel reads from a map in feet (the map, a WPF control, can't be made under Mono).
            var line = new Polyline { SpatialReference = new SpatialReference(2272) };
            line.Paths.Add(Points(0, 0, 300, 400));

            Assert.Equal(152.4, Length(line, MapUnits.Feet), 6);
        }
    }
}
