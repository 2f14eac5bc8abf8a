using System.Linq;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Projection;
using ESRI.ArcGIS.Client.Toolkit;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    internal static partial class Util
    {
        // Length of a line in metres: along the ellipsoid for geographic and Web Mercator maps,
        // in the plane (feet turned to metres) for other projections.
        public static double CalculateLengthMeters(Polyline polyline, MapUnits mapUnits)
        {
            if (polyline == null)
                return 0;
            var wkid = polyline.SpatialReference == null ? 0 : polyline.SpatialReference.WKID;
            if (mapUnits == MapUnits.DecimalDegrees || wkid == WKIDs.Geographic || GeometryService.IsWebMercator(wkid))
                return GeometryService.GeodesicLength((mapUnits == MapUnits.DecimalDegrees || wkid == WKIDs.Geographic
                    ? polyline : (Polyline)new WebMercator().ToGeographic(polyline)).Paths);
            var length = polyline.Paths.Sum(path => path.Zip(path.Skip(1), (p, q) => System.Math.Sqrt((q.X - p.X) * (q.X - p.X) + (q.Y - p.Y) * (q.Y - p.Y))).Sum());
            return mapUnits == MapUnits.Feet ? length * 0.3048 : length;
        }
    }
}
