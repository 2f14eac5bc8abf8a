/*
 * Tests the decimal-degrees and UTM text of CoordinateNotation for WGS84 points, with longitude
 * wrapping and null and unknown input.
 */
using System;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.Client.Geometry;
using Xunit;

namespace Dashboard.Tests
{
    public class WidgetsCoordinateTests
    {
        [Fact]
        public void PointPastTheAntimeridianIsShownInRange()
        {
            var wgs84 = new SpatialReference(4326);

            // 242.5 minus 360 is -117.5, so both points must give the same text.
            var wrapped = CoordinateNotation.DecimalDegrees.GetCoordinates(new MapPoint(242.5, 34.25, wgs84));
            var inRange = CoordinateNotation.DecimalDegrees.GetCoordinates(new MapPoint(-117.5, 34.25, wgs84));

            Assert.NotNull(inRange);
            Assert.Equal(inRange, wrapped);
            // A null point gives null instead of throwing.
            Assert.Null(CoordinateNotation.Utm.GetCoordinates(null));
        }

        [Fact]
        public void UnknownNotationIsRejected()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => ((CoordinateNotation)99).GetCoordinates(new MapPoint(1, 1, new SpatialReference(4326))));
        }
    }
}
