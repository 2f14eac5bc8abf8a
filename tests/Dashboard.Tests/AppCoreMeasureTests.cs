using System;
using System.Reflection;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore;
using ESRI.ArcGIS.AppCore.InputHandlers;
using ESRI.ArcGIS.AppCore.Mapping.MapTools.Measure;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Toolkit;
using Xunit;

namespace Dashboard.Tests
{
    // A test that needs WPF (the runtime's Map is a WPF control): skipped where PresentationFramework can't be loaded (Mono).
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (Type.GetType("System.Windows.Controls.Control, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                Skip = "PresentationFramework is not available here.";
        }
    }

    public class AppCoreMeasureTests
    {
        private class MapScreen : IMapScreen
        {
            public Map Map { get; set; }
            public InputHandler InputHandler { get; set; }
        }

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

        [WpfFact]
        public void Distance_OnAMapInFeet_IsThePlaneLengthInMetres()
        {
            var feet = new SpatialReference("PROJCS[\"NAD_1983_StatePlane_Pennsylvania_South_FIPS_3702_Feet\",GEOGCS[\"GCS_North_American_1983\"],UNIT[\"Foot_US\",0.3048006096012192]]");
            var map = new Map { Extent = new Envelope(0, 0, 1000, 1000) { SpatialReference = feet } };
            var line = new Polyline { SpatialReference = feet };
            line.Paths.Add(Points(0, 0, 300, 400));

            // As the distance handler measures: in the units MeasureViewModel reads from the map.
            Assert.Equal(152.4, Length(line, new MeasureViewModel(new MapScreen { Map = map }).MapUnits), 6);
        }
    }
}
