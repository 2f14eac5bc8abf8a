// Stand-in for the mapping runtime's geometry types (values, JSON and plain planar/Web Mercator math; no projection engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web.Script.Serialization;
using ESRI.ArcGIS.Client.Tasks;

namespace ESRI.ArcGIS.Client.Geometry
{
    public class SpatialReference
    {
        public SpatialReference() { }
        public SpatialReference(int wkid) { WKID = wkid; }
        public SpatialReference(string wkt) { WKT = wkt; }
        public int WKID { get; set; }
        public string WKT { get; set; }
        public SpatialReference Clone() => new SpatialReference { WKID = WKID, WKT = WKT };
        internal static bool IsWebMercator(int wkid) => wkid == 102100 || wkid == 3857 || wkid == 102113;
        internal static bool IsGeographic(SpatialReference sr) => sr != null && (sr.WKID == 4326 || sr.WKID == 4269 || sr.WKID == 4267);
    }

    public abstract class Geometry
    {
        internal static readonly JavaScriptSerializer Json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        public SpatialReference SpatialReference { get; set; }
        public abstract Envelope Extent { get; }
        public Geometry Clone() => CloneGeometry();
        public static Geometry Clone(Geometry geometry) => geometry?.CloneGeometry();
        protected abstract Geometry CloneGeometry();
        protected T WithSr<T>(T g) where T : Geometry { g.SpatialReference = SpatialReference; return g; }
        internal abstract IEnumerable<MapPoint> Vertices { get; }
        public void Move(double dx, double dy) { foreach (var p in Vertices) { p.X += dx; p.Y += dy; } }

        public string ToJson() => Json.Serialize(ToDictionary(true));
        internal Dictionary<string, object> ToDictionary(bool withSpatialReference)
        {
            var d = ToDictionary();
            if (!withSpatialReference) d.Remove("spatialReference");
            return d;
        }
        internal abstract Dictionary<string, object> ToDictionary();
        protected void AddSr(Dictionary<string, object> d)
        {
            if (SpatialReference == null) return;
            d["spatialReference"] = SpatialReference.WKID != 0 ? new Dictionary<string, object> { { "wkid", SpatialReference.WKID } } : new Dictionary<string, object> { { "wkt", SpatialReference.WKT } };
        }

        public static Geometry FromJson(string json) => json == null ? null : FromDictionary(Json.DeserializeObject(json) as IDictionary<string, object>);
        /// <summary>
        /// Only points, envelopes, polylines and polygons are read; the json of a multipoint (its
        /// "points" key) gives null in this stub, whereas the runtime reads it as a MultiPoint.
        /// </summary>
        internal static Geometry FromDictionary(IDictionary<string, object> d)
        {
            if (d == null) return null;
            Geometry g;
            double Num(string key) => Convert.ToDouble(d[key]);
            if (d.ContainsKey("x")) g = new MapPoint(Num("x"), Num("y"));
            else if (d.ContainsKey("xmin")) g = new Envelope(Num("xmin"), Num("ymin"), Num("xmax"), Num("ymax"));
            else if (d.ContainsKey("paths")) { var l = new Polyline(); ReadParts(d["paths"], l.Paths); g = l; }
            else if (d.ContainsKey("rings")) { var p = new Polygon(); ReadParts(d["rings"], p.Rings); g = p; }
            else return null;
            if (d.TryGetValue("spatialReference", out var sr) && sr is IDictionary<string, object> s)
                g.SpatialReference = s.TryGetValue("wkid", out var w) ? new SpatialReference(Convert.ToInt32(w)) : new SpatialReference(s.TryGetValue("wkt", out var t) ? t as string : null);
            return g;
        }
        static void ReadParts(object parts, IList<PointCollection> target)
        {
            foreach (IEnumerable part in (IEnumerable)parts)
                target.Add(new PointCollection(part.Cast<IList>().Select(c => new MapPoint(Convert.ToDouble(c[0]), Convert.ToDouble(c[1])))));
        }

        public static double GetResolution(double scale, SpatialReference spatialReference, double dpi)
        {
            double metersPerUnit = SpatialReference.IsGeographic(spatialReference) ? Math.PI * 6378137 / 180 : 1;
            return scale / (dpi / 0.0254) / metersPerUnit;
        }

        /// <summary>
        /// This stub only shifts each vertex's X by whole world widths into [-half, half):
        /// geographic X 190 gives 190 − 360·floor(370/360) = −170. A part that crosses the meridian
        /// is not cut, as the runtime cuts it. Other spatial references come back as an unchanged
        /// clone.
        /// </summary>
        public static Geometry NormalizeCentralMeridian(Geometry geometry)
        {
            if (geometry == null) return null;
            double half = SpatialReference.IsGeographic(geometry.SpatialReference) ? 180 : SpatialReference.IsWebMercator(geometry.SpatialReference?.WKID ?? 0) ? Math.PI * 6378137 : double.NaN;
            var g = geometry.CloneGeometry();
            if (double.IsNaN(half)) return g;
            foreach (var p in g.Vertices) p.X = p.X - 2 * half * Math.Floor((p.X + half) / (2 * half));
            return g;
        }
    }

    public class MapPoint : Geometry
    {
        public MapPoint() { }
        public MapPoint(double x, double y) { X = x; Y = y; }
        public MapPoint(double x, double y, SpatialReference spatialReference) : this(x, y) { SpatialReference = spatialReference; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double M { get; set; }
        public void MoveTo(double x, double y) { X = x; Y = y; }
        public override Envelope Extent => new Envelope(X, Y, X, Y) { SpatialReference = SpatialReference };
        public new MapPoint Clone() => WithSr(new MapPoint(X, Y) { Z = Z, M = M });
        protected override Geometry CloneGeometry() => Clone();
        internal override IEnumerable<MapPoint> Vertices { get { yield return this; } }
        internal override Dictionary<string, object> ToDictionary() { var d = new Dictionary<string, object> { { "x", X }, { "y", Y } }; AddSr(d); return d; }
    }

    public class Envelope : Geometry
    {
        public Envelope() { }
        public Envelope(double x1, double y1, double x2, double y2)
        {
            XMin = Math.Min(x1, x2); YMin = Math.Min(y1, y2); XMax = Math.Max(x1, x2); YMax = Math.Max(y1, y2);
        }
        public Envelope(MapPoint p1, MapPoint p2) : this(p1.X, p1.Y, p2.X, p2.Y) { SpatialReference = p1.SpatialReference; }
        public double XMin { get; set; }
        public double YMin { get; set; }
        public double XMax { get; set; }
        public double YMax { get; set; }
        public double Width => XMax - XMin;
        public double Height => YMax - YMin;
        public MapPoint GetCenter() => new MapPoint((XMin + XMax) / 2, (YMin + YMax) / 2, SpatialReference);
        public override Envelope Extent => Clone();
        public new Envelope Clone() => WithSr(new Envelope(XMin, YMin, XMax, YMax));
        protected override Geometry CloneGeometry() => Clone();
        internal override IEnumerable<MapPoint> Vertices => Enumerable.Empty<MapPoint>();
        public Envelope Union(Envelope e) => e == null ? Clone() : WithSr(new Envelope(Math.Min(XMin, e.XMin), Math.Min(YMin, e.YMin), Math.Max(XMax, e.XMax), Math.Max(YMax, e.YMax)));
        public Envelope Intersection(Envelope e) => Intersects(e) ? WithSr(new Envelope(Math.Max(XMin, e.XMin), Math.Max(YMin, e.YMin), Math.Min(XMax, e.XMax), Math.Min(YMax, e.YMax))) : null;
        public bool Intersects(Envelope e) => e != null && e.XMin <= XMax && e.XMax >= XMin && e.YMin <= YMax && e.YMax >= YMin;
        public Envelope Expand(double factor)
        {
            double w = Width * factor / 2, h = Height * factor / 2, cx = (XMin + XMax) / 2, cy = (YMin + YMax) / 2;
            return WithSr(new Envelope(cx - w, cy - h, cx + w, cy + h));
        }
        public string AsImportArcGISExtents() => FormattableString.Invariant($"{XMin},{YMin},{XMax},{YMax}");
        internal override Dictionary<string, object> ToDictionary() { var d = new Dictionary<string, object> { { "xmin", XMin }, { "ymin", YMin }, { "xmax", XMax }, { "ymax", YMax } }; AddSr(d); return d; }
    }

    public class PointCollection : ObservableCollection<MapPoint>
    {
        public PointCollection() { }
        public PointCollection(IEnumerable<MapPoint> points) : base(points) { }
    }

    public abstract class Multipath : Geometry
    {
        protected ObservableCollection<PointCollection> Parts { get; } = new ObservableCollection<PointCollection>();
        internal override IEnumerable<MapPoint> Vertices => Parts.SelectMany(p => p);
        public override Envelope Extent => Bounds(Vertices, SpatialReference);
        internal static Envelope Bounds(IEnumerable<MapPoint> points, SpatialReference sr)
        {
            var pts = points.ToList();
            return pts.Count == 0 ? null : new Envelope(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Max(p => p.X), pts.Max(p => p.Y)) { SpatialReference = sr };
        }
        protected T CopyTo<T>(T g, ObservableCollection<PointCollection> target) where T : Multipath
        {
            foreach (var part in Parts) target.Add(new PointCollection(part.Select(p => p.Clone())));
            return WithSr(g);
        }
        protected Dictionary<string, object> PartsJson(string key)
        {
            var d = new Dictionary<string, object> { { key, Parts.Select(p => p.Select(v => new[] { v.X, v.Y }).ToArray()).ToArray() } };
            AddSr(d);
            return d;
        }
    }

    public class Polyline : Multipath
    {
        public ObservableCollection<PointCollection> Paths => Parts;
        protected override Geometry CloneGeometry() { var g = new Polyline(); return CopyTo(g, g.Paths); }
        internal override Dictionary<string, object> ToDictionary() => PartsJson("paths");
    }

    public class Polygon : Multipath
    {
        public ObservableCollection<PointCollection> Rings => Parts;
        protected override Geometry CloneGeometry() { var g = new Polygon(); return CopyTo(g, g.Rings); }
        internal override Dictionary<string, object> ToDictionary() => PartsJson("rings");
    }
}
