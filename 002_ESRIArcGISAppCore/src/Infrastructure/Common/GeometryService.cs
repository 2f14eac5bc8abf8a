using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    // Projects and measures geometries here, between geographic (WGS 84), Web Mercator and the
    // world cylindrical equal-area projection (whose plane area is the true area).
    internal static class GeometryService
    {
        private const double A = 6378137;
        private const double F = 1 / 298.257223563;
        private static readonly double E2 = F * (2 - F);
        private static readonly double E = Math.Sqrt(E2);

        // The overlap of two geometries comes from the portal's geometry service.
        public static async Task<Geometry> Intersect(Geometry geometry, Geometry other)
        {
            var service = new ESRI.ArcGIS.Client.Tasks.GeometryService(Portal.GeometryServiceUrl);
            var result = await service.IntersectTaskAsync(new[] { new ESRI.ArcGIS.Client.Graphic { Geometry = geometry } }, other);
            return result.Results.Select(graphic => graphic.Geometry).FirstOrDefault();
        }

        public static Task<Geometry> Project(Geometry geometry, SpatialReference spatialReference)
        {
            return Task.FromResult(ProjectGeometry(geometry, spatialReference));
        }

        public static Task<Geometry> ProjectEnvelope(Envelope envelope, SpatialReference spatialReference)
        {
            return Task.FromResult(ProjectGeometry(envelope, spatialReference));
        }

        // Plane area of a polygon, holes taken off; square metres in an equal-area projection.
        public static Task<double> GetArea(Polygon polygon)
        {
            double area = 0;
            foreach (var ring in polygon.Rings)
                for (int i = 0; i < ring.Count; i++)
                {
                    var next = ring[(i + 1) % ring.Count];
                    area += ring[i].X * next.Y - next.X * ring[i].Y;
                }
            return Task.FromResult(Math.Abs(area / 2));
        }

        private static Geometry ProjectGeometry(Geometry geometry, SpatialReference spatialReference)
        {
            var from = geometry.SpatialReference == null ? WKIDs.Geographic : geometry.SpatialReference.WKID;
            Func<MapPoint, MapPoint> project = p =>
            {
                var geographic = ToGeographic(p.X, p.Y, from);
                var xy = FromGeographic(geographic[0], geographic[1], spatialReference.WKID);
                return new MapPoint(xy[0], xy[1]) { SpatialReference = spatialReference };
            };
            var point = geometry as MapPoint;
            if (point != null)
                return project(point);
            var envelope = geometry as Envelope;
            if (envelope != null)
            {
                var min = project(new MapPoint(envelope.XMin, envelope.YMin));
                var max = project(new MapPoint(envelope.XMax, envelope.YMax));
                return new Envelope(min.X, min.Y, max.X, max.Y) { SpatialReference = spatialReference };
            }
            var polyline = geometry as Polyline;
            if (polyline != null)
            {
                var result = new Polyline { SpatialReference = spatialReference };
                foreach (var path in polyline.Paths)
                    result.Paths.Add(ProjectPoints(path, project));
                return result;
            }
            var polygon = geometry as Polygon;
            if (polygon != null)
            {
                var result = new Polygon { SpatialReference = spatialReference };
                foreach (var ring in polygon.Rings)
                    result.Rings.Add(ProjectPoints(ring, project));
                return result;
            }
            throw new NotSupportedException(geometry.GetType().Name);
        }

        private static PointCollection ProjectPoints(IEnumerable<MapPoint> points, Func<MapPoint, MapPoint> project)
        {
            var result = new PointCollection();
            foreach (var point in points)
                result.Add(project(point));
            return result;
        }

        internal static bool IsWebMercator(int wkid)
        {
            return wkid == WKIDs.WebMercatorAuxiliarySphere || wkid == WKIDs.WebMercator || wkid == WKIDs.EpsgWebMercator || wkid == WKIDs.GoogleWebMercator;
        }

        // Longitude and latitude in degrees.
        internal static double[] ToGeographic(double x, double y, int wkid)
        {
            if (wkid == WKIDs.Geographic)
                return new[] { x, y };
            if (IsWebMercator(wkid))
                return new[] { x / A * 180 / Math.PI, (2 * Math.Atan(Math.Exp(y / A)) - Math.PI / 2) * 180 / Math.PI };
            throw new NotSupportedException("WKID " + wkid);
        }

        private static double[] FromGeographic(double longitude, double latitude, int wkid)
        {
            var lambda = longitude * Math.PI / 180;
            var phi = latitude * Math.PI / 180;
            if (wkid == WKIDs.Geographic)
                return new[] { longitude, latitude };
            if (IsWebMercator(wkid))
                return new[] { A * lambda, A * Math.Log(Math.Tan(Math.PI / 4 + phi / 2)) };
            if (wkid == WKIDs.CylindricalEqualAreaWorld)
            {
                var sin = Math.Sin(phi);
                var q = (1 - E2) * (sin / (1 - E2 * sin * sin) - Math.Log((1 - E * sin) / (1 + E * sin)) / (2 * E));
                return new[] { A * lambda, A * q / 2 };
            }
            throw new NotSupportedException("WKID " + wkid);
        }

        // Length in metres of lines given in geographic degrees, along the ellipsoid (Vincenty).
        internal static double GeodesicLength(IEnumerable<PointCollection> paths)
        {
            return paths.Sum(path => path.Zip(path.Skip(1), (p, q) => Distance(p.Y, p.X, q.Y, q.X)).Sum());
        }

        private static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            const double b = A * (1 - F);
            double l = (lon2 - lon1) * Math.PI / 180;
            double u1 = Math.Atan((1 - F) * Math.Tan(lat1 * Math.PI / 180));
            double u2 = Math.Atan((1 - F) * Math.Tan(lat2 * Math.PI / 180));
            double sinU1 = Math.Sin(u1), cosU1 = Math.Cos(u1), sinU2 = Math.Sin(u2), cosU2 = Math.Cos(u2);
            double lambda = l, sigma = 0, sinSigma = 0, cosSigma = 1, cos2Alpha = 1, cos2SigmaM = 0;
            for (int i = 0; i < 200; i++)
            {
                double sinLambda = Math.Sin(lambda), cosLambda = Math.Cos(lambda);
                sinSigma = Math.Sqrt(Math.Pow(cosU2 * sinLambda, 2) + Math.Pow(cosU1 * sinU2 - sinU1 * cosU2 * cosLambda, 2));
                if (sinSigma == 0)
                    return 0;
                cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
                sigma = Math.Atan2(sinSigma, cosSigma);
                double sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
                cos2Alpha = 1 - sinAlpha * sinAlpha;
                cos2SigmaM = cos2Alpha == 0 ? 0 : cosSigma - 2 * sinU1 * sinU2 / cos2Alpha;
                double c = F / 16 * cos2Alpha * (4 + F * (4 - 3 * cos2Alpha));
                double previous = lambda;
                lambda = l + (1 - c) * F * sinAlpha * (sigma + c * sinSigma * (cos2SigmaM + c * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));
                if (Math.Abs(lambda - previous) < 1e-12)
                    break;
            }
            double uSq = cos2Alpha * (A * A - b * b) / (b * b);
            double bigA = 1 + uSq / 16384 * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq)));
            double bigB = uSq / 1024 * (256 + uSq * (-128 + uSq * (74 - 47 * uSq)));
            double deltaSigma = bigB * sinSigma * (cos2SigmaM + bigB / 4 * (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)
                - bigB / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));
            return b * bigA * (sigma - deltaSigma);
        }
    }
}
