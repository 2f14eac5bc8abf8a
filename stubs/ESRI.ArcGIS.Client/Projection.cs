// Stand-in for the mapping runtime's client-side projection and coordinate notations (spherical Web Mercator, WGS84 UTM/MGRS math).
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.Client.Projection
{
    public class WebMercator
    {
        const double R = 6378137;
        internal static double Latitude(double y) => 2 * Math.Atan(Math.Exp(y / R)) - Math.PI / 2;
        public Geometry.Geometry FromGeographic(Geometry.Geometry geometry) => Transform(geometry, 102100, p =>
        {
            double lat = Math.Max(-89.99999, Math.Min(89.99999, p.Y)) * Math.PI / 180;
            p.X = p.X * Math.PI / 180 * R; p.Y = R * Math.Log(Math.Tan(Math.PI / 4 + lat / 2));
        });
        public Geometry.Geometry ToGeographic(Geometry.Geometry geometry) => Transform(geometry, 4326, p =>
        {
            p.X = p.X / R * 180 / Math.PI; p.Y = Latitude(p.Y) * 180 / Math.PI;
        });
        static Geometry.Geometry Transform(Geometry.Geometry geometry, int wkid, Action<MapPoint> project)
        {
            if (geometry == null) return null;
            Geometry.Geometry g;
            if (geometry is Envelope e)
            {
                MapPoint a = new MapPoint(e.XMin, e.YMin), b = new MapPoint(e.XMax, e.YMax);
                project(a); project(b);
                g = new Envelope(a, b);
            }
            else
            {
                g = geometry.Clone();
                foreach (var p in g.Vertices) project(p);
            }
            g.SpatialReference = new SpatialReference(wkid);
            return g;
        }
    }
}

namespace ESRI.ArcGIS.Client.Geometry
{
    public enum UtmConversionMode { None, NorthSouthIndicators }
    /// <summary>
    /// This stub's enum has only these two modes, unlike the runtime's MgrsConversionMode, which
    /// also has modes for the older lettering scheme and for putting 180° in zone 60.
    /// </summary>
    public enum MgrsConversionMode { Automatic, New180InZone01 }
    public enum GarsConversionMode { LowerLeft, Center }

    public static class Geodesic
    {
        const double R = 6371008.8;
        public static Geometry Densify(Polyline polyline, double maxSegmentLength) => DensifyParts(polyline, maxSegmentLength);
        public static Geometry Densify(Polygon polygon, double maxSegmentLength) => DensifyParts(polygon, maxSegmentLength);
        static Geometry DensifyParts(Multipath geometry, double max)
        {
            if (geometry == null) return null;
            var g = (Multipath)geometry.Clone();
            var parts = g is Polygon pg ? pg.Rings : ((Polyline)g).Paths;
            for (int i = 0; i < parts.Count; i++)
            {
                var dense = new PointCollection();
                var part = parts[i];
                for (int j = 0; j < part.Count; j++)
                {
                    dense.Add(part[j]);
                    if (j + 1 == part.Count) break;
                    var (a, b) = (ToVector(part[j]), ToVector(part[j + 1]));
                    double angle = Math.Acos(Math.Max(-1, Math.Min(1, a.x * b.x + a.y * b.y + a.z * b.z)));
                    int n = max > 0 ? (int)Math.Ceiling(angle * R / max) : 1;
                    for (int k = 1; k < n; k++)
                    {
                        double t = (double)k / n, sa = Math.Sin((1 - t) * angle) / Math.Sin(angle), sb = Math.Sin(t * angle) / Math.Sin(angle);
                        double x = sa * a.x + sb * b.x, y = sa * a.y + sb * b.y, z = sa * a.z + sb * b.z;
                        dense.Add(new MapPoint(Math.Atan2(y, x) * 180 / Math.PI, Math.Atan2(z, Math.Sqrt(x * x + y * y)) * 180 / Math.PI));
                    }
                }
                parts[i] = dense;
            }
            return g;
        }
        static (double x, double y, double z) ToVector(MapPoint p)
        {
            double lon = p.X * Math.PI / 180, lat = p.Y * Math.PI / 180;
            return (Math.Cos(lat) * Math.Cos(lon), Math.Cos(lat) * Math.Sin(lon), Math.Sin(lat));
        }
    }

    public static class CoordinateConversion
    {
        const double A = 6378137, F = 1 / 298.257223563, K0 = 0.9996;
        static readonly double E2 = F * (2 - F), Ep2 = E2 / (1 - E2);
        const string Bands = "CDEFGHJKLMNPQRSTUVWXX", Letters24 = "ABCDEFGHJKLMNPQRSTUVWXYZ", Rows = "ABCDEFGHJKLMNPQRSTUV";
        static readonly string[] Columns = { "STUVWXYZ", "ABCDEFGH", "JKLMNPQR" };
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static (double lon, double lat) Geographic(MapPoint p)
        {
            if (p.SpatialReference != null && SpatialReference.IsWebMercator(p.SpatialReference.WKID))
                p = (MapPoint)new Projection.WebMercator().ToGeographic(p);
            return (p.X, p.Y);
        }
        static MapPoint Output(double lon, double lat, SpatialReference sr)
        {
            var p = new MapPoint(lon, lat, new SpatialReference(4326));
            if (sr != null && SpatialReference.IsWebMercator(sr.WKID)) { p = (MapPoint)new Projection.WebMercator().FromGeographic(p); }
            p.SpatialReference = sr ?? p.SpatialReference;
            return p;
        }
        static string Hemi(double v, string pos, string neg) => v < 0 ? neg : pos;

        public static string MapPointToDecimalDegrees(MapPoint point, int precision)
        {
            var (lon, lat) = Geographic(point);
            string f = "F" + precision;
            return Math.Abs(lat).ToString(f, Inv) + Hemi(lat, "N", "S") + " " + Math.Abs(lon).ToString(f, Inv) + Hemi(lon, "E", "W");
        }
        public static string MapPointToDegreesDecimalMinutes(MapPoint point, int precision)
        {
            var (lon, lat) = Geographic(point);
            string Ddm(double v, int w) { v = Math.Abs(v); int d = (int)v; return d.ToString("D" + w, Inv) + " " + ((v - d) * 60).ToString("00." + new string('0', Math.Max(1, precision)), Inv); }
            return Ddm(lat, 2) + Hemi(lat, "N", "S") + " " + Ddm(lon, 3) + Hemi(lon, "E", "W");
        }
        public static string MapPointToDegreesMinutesSeconds(MapPoint point, int precision)
        {
            var (lon, lat) = Geographic(point);
            string Dms(double v, int w)
            {
                v = Math.Abs(v); int d = (int)v; double m = (v - d) * 60; int mi = (int)m;
                return d.ToString("D" + w, Inv) + " " + mi.ToString("00", Inv) + " " + ((m - mi) * 60).ToString("00." + new string('0', Math.Max(1, precision)), Inv);
            }
            return Dms(lat, 2) + Hemi(lat, "N", "S") + " " + Dms(lon, 3) + Hemi(lon, "E", "W");
        }
        public static MapPoint DecimalDegreesToMapPoint(string text, SpatialReference spatialReference)
        {
            var m = Regex.Match(text ?? "", @"^\s*([-+]?\d+(?:\.\d+)?)\s*°?\s*([NSns])?\s*[,;\s]\s*([-+]?\d+(?:\.\d+)?)\s*°?\s*([EWew])?\s*$");
            if (!m.Success) return null;
            double lat = double.Parse(m.Groups[1].Value, Inv), lon = double.Parse(m.Groups[3].Value, Inv);
            if (m.Groups[2].Value.ToUpperInvariant() == "S") lat = -lat;
            if (m.Groups[4].Value.ToUpperInvariant() == "W") lon = -lon;
            return Math.Abs(lat) <= 90 && Math.Abs(lon) <= 180 ? Output(lon, lat, spatialReference) : null;
        }

        static (int zone, double e, double n) ToUtm(double lon, double lat, int zone = 0)
        {
            if (zone == 0) zone = Math.Min(60, (int)Math.Floor((lon + 180) / 6) + 1);
            double phi = lat * Math.PI / 180, lam0 = ((zone - 1) * 6 - 180 + 3) * Math.PI / 180;
            double s = Math.Sin(phi), c = Math.Cos(phi), t = Math.Tan(phi);
            double n = A / Math.Sqrt(1 - E2 * s * s), T = t * t, C = Ep2 * c * c, a = c * (lon * Math.PI / 180 - lam0);
            double e4 = E2 * E2, e6 = e4 * E2;
            double m = A * ((1 - E2 / 4 - 3 * e4 / 64 - 5 * e6 / 256) * phi - (3 * E2 / 8 + 3 * e4 / 32 + 45 * e6 / 1024) * Math.Sin(2 * phi)
                + (15 * e4 / 256 + 45 * e6 / 1024) * Math.Sin(4 * phi) - 35 * e6 / 3072 * Math.Sin(6 * phi));
            double east = K0 * n * (a + (1 - T + C) * Math.Pow(a, 3) / 6 + (5 - 18 * T + T * T + 72 * C - 58 * Ep2) * Math.Pow(a, 5) / 120) + 500000;
            double north = K0 * (m + n * t * (a * a / 2 + (5 - T + 9 * C + 4 * C * C) * Math.Pow(a, 4) / 24 + (61 - 58 * T + T * T + 600 * C - 330 * Ep2) * Math.Pow(a, 6) / 720));
            return (zone, east, lat < 0 ? north + 10000000 : north);
        }
        static (double lon, double lat) FromUtm(int zone, bool south, double east, double north)
        {
            double e4 = E2 * E2, e6 = e4 * E2, e1 = (1 - Math.Sqrt(1 - E2)) / (1 + Math.Sqrt(1 - E2));
            double mu = (south ? north - 10000000 : north) / K0 / (A * (1 - E2 / 4 - 3 * e4 / 64 - 5 * e6 / 256));
            double p1 = mu + (3 * e1 / 2 - 27 * Math.Pow(e1, 3) / 32) * Math.Sin(2 * mu) + (21 * e1 * e1 / 16 - 55 * Math.Pow(e1, 4) / 32) * Math.Sin(4 * mu)
                + 151 * Math.Pow(e1, 3) / 96 * Math.Sin(6 * mu) + 1097 * Math.Pow(e1, 4) / 512 * Math.Sin(8 * mu);
            double s = Math.Sin(p1), c = Math.Cos(p1), n1 = A / Math.Sqrt(1 - E2 * s * s), t1 = Math.Tan(p1) * Math.Tan(p1), c1 = Ep2 * c * c;
            double r1 = A * (1 - E2) / Math.Pow(1 - E2 * s * s, 1.5), d = (east - 500000) / (n1 * K0);
            double lat = p1 - n1 * Math.Tan(p1) / r1 * (d * d / 2 - (5 + 3 * t1 + 10 * c1 - 4 * c1 * c1 - 9 * Ep2) * Math.Pow(d, 4) / 24
                + (61 + 90 * t1 + 298 * c1 + 45 * t1 * t1 - 252 * Ep2 - 3 * c1 * c1) * Math.Pow(d, 6) / 720);
            double lon = (d - (1 + 2 * t1 + c1) * Math.Pow(d, 3) / 6 + (5 - 2 * c1 + 28 * t1 - 3 * c1 * c1 + 8 * Ep2 + 24 * t1 * t1) * Math.Pow(d, 5) / 120) / c;
            return ((zone - 1) * 6 - 180 + 3 + lon * 180 / Math.PI, lat * 180 / Math.PI);
        }
        static char Band(double lat) => Bands[Math.Max(0, Math.Min(20, (int)Math.Floor((lat + 80) / 8)))];

        public static string MapPointToUtm(MapPoint point, UtmConversionMode mode, bool addSpaces)
        {
            var (lon, lat) = Geographic(point);
            if (Math.Abs(lat) > 84) return null;
            var (zone, e, n) = ToUtm(lon, lat);
            string sp = addSpaces ? " " : "";
            char letter = mode == UtmConversionMode.NorthSouthIndicators ? (lat < 0 ? 'S' : 'N') : Band(lat);
            return zone.ToString("00", Inv) + letter + sp + Math.Round(e).ToString("000000", Inv) + sp + Math.Round(n).ToString("0000000", Inv);
        }
        public static MapPoint UtmToMapPoint(string text, SpatialReference spatialReference, UtmConversionMode mode)
        {
            var m = Regex.Match((text ?? "").ToUpperInvariant(), @"^\s*(\d{1,2})\s*([A-Z])\s*(\d{1,6})\s+(\d{1,7})\s*$");
            if (!m.Success) return null;
            int zone = int.Parse(m.Groups[1].Value, Inv);
            char letter = m.Groups[2].Value[0];
            bool south = mode == UtmConversionMode.NorthSouthIndicators ? letter == 'S' : letter < 'N';
            if (zone < 1 || zone > 60) return null;
            var (lon, lat) = FromUtm(zone, south, double.Parse(m.Groups[3].Value, Inv), double.Parse(m.Groups[4].Value, Inv));
            return Output(lon, lat, spatialReference);
        }

        /// <summary>
        /// The mode argument is ignored in this stub, unlike the runtime, which uses it to pick the
        /// MGRS lettering scheme and the zone for 180°. Here zones come from longitude alone, and
        /// the letters always follow one column and row pattern.
        /// </summary>
        public static string MapPointToMgrs(MapPoint point, MgrsConversionMode mode, int precision, bool padZone, bool addSpaces)
        {
            var (lon, lat) = Geographic(point);
            if (Math.Abs(lat) > 84) return null;
            var (zone, e, n) = ToUtm(lon, lat);
            char col = Columns[zone % 3][(int)Math.Floor(e / 100000) - 1];
            char row = Rows[((int)Math.Floor(n / 100000) + (zone % 2 == 0 ? 5 : 0)) % 20];
            precision = Math.Max(0, Math.Min(5, precision));
            int div = (int)Math.Pow(10, 5 - precision);
            string sp = addSpaces ? " " : "", digits = precision == 0 ? "" : "D" + precision;
            string east = precision == 0 ? "" : ((int)(e % 100000) / div).ToString(digits, Inv), north = precision == 0 ? "" : ((int)(n % 100000) / div).ToString(digits, Inv);
            return (padZone ? zone.ToString("00", Inv) : zone.ToString(Inv)) + Band(lat) + sp + col + row + (precision == 0 ? "" : sp + east + sp + north);
        }
        /// <summary>
        /// The mode argument is ignored here as well, unlike the runtime, where it picks the
        /// lettering scheme used to read the text. Any square letters that pass the pattern are
        /// read with the one set of tables this class holds.
        /// </summary>
        public static MapPoint MgrsToMapPoint(string text, SpatialReference spatialReference, MgrsConversionMode mode)
        {
            var m = Regex.Match(Regex.Replace((text ?? "").ToUpperInvariant(), @"\s", ""), @"^(\d{1,2})([C-HJ-NP-X])([A-HJ-NP-Z])([A-HJ-NP-V])(\d*)$");
            if (!m.Success || m.Groups[5].Value.Length % 2 != 0 || m.Groups[5].Value.Length > 10) return null;
            int zone = int.Parse(m.Groups[1].Value, Inv);
            if (zone < 1 || zone > 60) return null;
            char band = m.Groups[2].Value[0];
            int colIdx = Columns[zone % 3].IndexOf(m.Groups[3].Value[0]), rowIdx = Rows.IndexOf(m.Groups[4].Value[0]);
            if (colIdx < 0 || rowIdx < 0) return null;
            string digits = m.Groups[5].Value;
            int half = digits.Length / 2;
            double scale = Math.Pow(10, 5 - half);
            double e = (colIdx + 1) * 100000 + (half == 0 ? 0 : int.Parse(digits.Substring(0, half), Inv) * scale);
            double n = ((rowIdx - (zone % 2 == 0 ? 5 : 0) + 20) % 20) * 100000 + (half == 0 ? 0 : int.Parse(digits.Substring(half), Inv) * scale);
            int bandIdx = Bands.IndexOf(band);
            double bandLat = -80 + 8 * bandIdx;
            bool south = bandLat < 0;
            double minNorth = ToUtm((zone - 1) * 6 - 180 + 3, bandLat, zone).n;
            if (!south && bandLat == 0) minNorth = 0;
            while (n < minNorth - 100000) n += 2000000;
            var (lon, lat) = FromUtm(zone, south, e, n);
            return Output(lon, lat, spatialReference);
        }
        /// <summary>
        /// The fixed mode has no effect in this stub, so USNG output is the same as MGRS output
        /// made with any mode.
        /// </summary>
        public static string MapPointToUsng(MapPoint point, int precision, bool padZone, bool addSpaces) => MapPointToMgrs(point, MgrsConversionMode.New180InZone01, precision, padZone, addSpaces);
        public static MapPoint UsngToMapPoint(string text, SpatialReference spatialReference) => MgrsToMapPoint(text, spatialReference, MgrsConversionMode.New180InZone01);

        public static string MapPointToGars(MapPoint point)
        {
            var (lon, lat) = Geographic(point);
            lon = Math.Min(lon, 179.999999); lat = Math.Min(lat, 89.999999);
            int lonIdx = (int)Math.Floor((lon + 180) * 2), latIdx = (int)Math.Floor((lat + 90) * 2);
            double x = (lon + 180) * 2 - lonIdx, y = (lat + 90) * 2 - latIdx;
            int quadrant = (y >= 0.5 ? 1 : 3) + (x >= 0.5 ? 1 : 0);
            double qx = x * 2 % 1, qy = y * 2 % 1;
            int key = (2 - (int)Math.Floor(qy * 3)) * 3 + (int)Math.Floor(qx * 3) + 1;
            return (lonIdx + 1).ToString("000", Inv) + Letters24[latIdx / 24] + Letters24[latIdx % 24] + quadrant + key;
        }
        public static MapPoint GarsToMapPoint(string text, SpatialReference spatialReference, GarsConversionMode mode)
        {
            var m = Regex.Match((text ?? "").Trim().ToUpperInvariant(), @"^(\d{3})([A-HJ-NP-Z])([A-HJ-NP-Z])([1-4])?([1-9])?$");
            if (!m.Success) return null;
            int lonIdx = int.Parse(m.Groups[1].Value, Inv) - 1, latIdx = Letters24.IndexOf(m.Groups[2].Value[0]) * 24 + Letters24.IndexOf(m.Groups[3].Value[0]);
            if (lonIdx < 0 || lonIdx >= 720 || latIdx >= 360) return null;
            double lon = lonIdx / 2.0 - 180, lat = latIdx / 2.0 - 90, size = 0.5;
            if (m.Groups[4].Success)
            {
                int q = int.Parse(m.Groups[4].Value, Inv) - 1;
                size = 0.25; lon += q % 2 * size; lat += (q < 2 ? 1 : 0) * size;
                if (m.Groups[5].Success)
                {
                    int k = int.Parse(m.Groups[5].Value, Inv) - 1;
                    size = 0.25 / 3; lon += k % 3 * size; lat += (2 - k / 3) * size;
                }
            }
            return mode == GarsConversionMode.Center ? Output(lon + size / 2, lat + size / 2, spatialReference) : Output(lon, lat, spatialReference);
        }

        public static string MapPointToGeoref(MapPoint point, int precision, bool addSpaces)
        {
            var (lon, lat) = Geographic(point);
            lon = Math.Min(lon + 180, 359.999999); lat = Math.Min(lat + 90, 179.999999);
            int lonT = (int)(lon / 15), latT = (int)(lat / 15), lonD = (int)(lon % 15), latD = (int)(lat % 15);
            precision = Math.Max(0, Math.Min(5, precision));
            string Minutes(double v) { double mins = (v - Math.Floor(v)) * 60; return precision < 2 ? "" : ((int)Math.Floor(mins * Math.Pow(10, precision - 2) + 1e-6)).ToString("D" + precision, Inv); }
            string sp = addSpaces ? " " : "";
            string result = "" + Letters24[lonT] + "ABCDEFGHJKLM"[latT] + sp + Letters24[lonD] + Letters24[latD];
            return precision < 2 ? result : result + sp + Minutes(lon) + sp + Minutes(lat);
        }
        public static MapPoint GeorefToMapPoint(string text, SpatialReference spatialReference)
        {
            var m = Regex.Match(Regex.Replace((text ?? "").ToUpperInvariant(), @"\s", ""), @"^([A-HJ-NP-Z])([A-HJ-M])([A-HJ-NP-Q])([A-HJ-NP-Q])(\d*)$");
            if (!m.Success || m.Groups[5].Value.Length % 2 != 0) return null;
            double lon = Letters24.IndexOf(m.Groups[1].Value[0]) * 15 + Letters24.IndexOf(m.Groups[3].Value[0]) - 180;
            double lat = "ABCDEFGHJKLM".IndexOf(m.Groups[2].Value[0]) * 15 + Letters24.IndexOf(m.Groups[4].Value[0]) - 90;
            string digits = m.Groups[5].Value;
            int half = digits.Length / 2;
            if (half >= 2)
            {
                double div = Math.Pow(10, half - 2) * 60;
                lon += int.Parse(digits.Substring(0, half), Inv) / div; lat += int.Parse(digits.Substring(half), Inv) / div;
            }
            return Output(lon, lat, spatialReference);
        }
    }
}
