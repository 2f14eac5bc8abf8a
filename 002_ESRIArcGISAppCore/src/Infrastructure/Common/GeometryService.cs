/*
 * Intersection and projection go to the portal's geometry service through Run, which wraps one
 * geometry in a one-element graphic array and takes back the first result geometry. Area and
 * geodesic length are computed locally. GeodesicLength feeds each consecutive pair of points to
 * Distance, an iterative ellipsoidal inverse solution built on the constants A and F.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    // Projects through the portal's geometry service; measures here (plane area, length along the ellipsoid).
    internal static class GeometryService
    {
        /// <summary>
        /// These are the equatorial radius in metres and the flattening of the ellipsoid that
        /// Distance measures on; the polar radius b is derived from them as A·(1−F).
        /// </summary>
        private const double A = 6378137;
        private const double F = 1 / 298.257223563;

        // The overlap of two geometries comes from the portal's geometry service.
        public static Task<Geometry> Intersect(Geometry geometry, Geometry other)
        {
            return Run(geometry, (service, graphics) => service.IntersectTaskAsync(graphics, other));
        }

        // So does a geometry in another spatial reference.
        public static Task<Geometry> Project(Geometry geometry, SpatialReference spatialReference)
        {
            return Run(geometry, (service, graphics) => service.ProjectTaskAsync(graphics, spatialReference));
        }

        public static Task<Geometry> ProjectEnvelope(Envelope envelope, SpatialReference spatialReference)
        {
            return Project(envelope, spatialReference);
        }

        /// <summary>
        /// A new service client is made for each call at Portal.GeometryServiceUrl; when the
        /// service returns no graphics, the result is null.
        /// </summary>
        private static async Task<Geometry> Run(Geometry geometry,
            Func<ESRI.ArcGIS.Client.Tasks.GeometryService, ESRI.ArcGIS.Client.Graphic[], Task<ESRI.ArcGIS.Client.Tasks.SimplifyResult>> operation)
        {
            var service = new ESRI.ArcGIS.Client.Tasks.GeometryService(Portal.GeometryServiceUrl);
            var result = await operation(service, new[] { new ESRI.ArcGIS.Client.Graphic { Geometry = geometry } });
            return result.Results.Select(graphic => graphic.Geometry).FirstOrDefault();
        }

        // Plane area of a polygon, holes taken off; square metres in an equal-area projection.
        public static Task<double> GetArea(Polygon polygon)
        {
            // The shoelace terms of every ring go into one total before the absolute value is
            // taken, so a hole wound opposite to its outer ring subtracts. For the unit square
            // (0,0),(1,0),(1,1),(0,1) the cross terms are 0+1+1+0 = 2, halved to 1. The modulo
            // index closes each ring, and a ring that repeats its first point only adds a zero
            // term.
            double area = 0;
            foreach (var ring in polygon.Rings)
                for (int i = 0; i < ring.Count; i++)
                {
                    var next = ring[(i + 1) % ring.Count];
                    area += ring[i].X * next.Y - next.X * ring[i].Y;
                }
            return Task.FromResult(Math.Abs(area / 2));
        }

        internal static bool IsWebMercator(int wkid)
        {
            return wkid == WKIDs.WebMercatorAuxiliarySphere || wkid == WKIDs.WebMercator || wkid == WKIDs.EpsgWebMercator || wkid == WKIDs.GoogleWebMercator;
        }

        // Length in metres of lines given in geographic degrees, along the ellipsoid (Vincenty).
        internal static double GeodesicLength(IEnumerable<PointCollection> paths)
        {
            // Zip with Skip(1) pairs each point with the next, so a path of n points gives n−1
            // segments and a path with fewer than two points adds 0; Y is latitude and X is
            // longitude.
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
            // The longitude difference on the auxiliary sphere is refined up to 200 times,
            // stopping once it moves less than 1e-12 radians; if it has not settled by then, the
            // last value is used.
            for (int i = 0; i < 200; i++)
            {
                double sinLambda = Math.Sin(lambda), cosLambda = Math.Cos(lambda);
                sinSigma = Math.Sqrt(Math.Pow(cosU2 * sinLambda, 2) + Math.Pow(cosU1 * sinU2 - sinU1 * cosU2 * cosLambda, 2));
                // Coincident points have zero angular distance, so the length is 0 and the
                // division by sinSigma below is never reached.
                if (sinSigma == 0)
                    return 0;
                cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
                sigma = Math.Atan2(sinSigma, cosSigma);
                double sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
                cos2Alpha = 1 - sinAlpha * sinAlpha;
                // cos²α is 0 for a line along the equator, where this term is set to 0 instead of
                // dividing by zero.
                cos2SigmaM = cos2Alpha == 0 ? 0 : cosSigma - 2 * sinU1 * sinU2 / cos2Alpha;
                double c = F / 16 * cos2Alpha * (4 + F * (4 - 3 * cos2Alpha));
                double previous = lambda;
                lambda = l + (1 - c) * F * sinAlpha * (sigma + c * sinSigma * (cos2SigmaM + c * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));
                if (Math.Abs(lambda - previous) < 1e-12)
                    break;
            }
            // Series coefficients from the final iteration turn the angular distance sigma into a
            // length on the ellipsoid, in metres because b is.
            double uSq = cos2Alpha * (A * A - b * b) / (b * b);
            double bigA = 1 + uSq / 16384 * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq)));
            double bigB = uSq / 1024 * (256 + uSq * (-128 + uSq * (74 - 47 * uSq)));
            double deltaSigma = bigB * sinSigma * (cos2SigmaM + bigB / 4 * (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)
                - bigB / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));
            return b * bigA * (sigma - deltaSigma);
        }
    }
}
