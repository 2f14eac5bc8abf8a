// Stand-in for the mapping runtime's feature service descriptions, read from a layer's json.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Client.Tasks;

namespace ESRI.ArcGIS.Client.FeatureService
{
    public abstract class Domain { }

    public class CodedValueDomain : Domain
    {
        public IDictionary<object, string> CodedValues { get; set; } = new Dictionary<object, string>();
    }

    /// <summary>
    /// Minimum and maximum are held as doubles here, whatever the field's type (a date range too);
    /// the runtime's range domain is the generic RangeDomain&lt;T&gt;, which keeps the field's own
    /// value type.
    /// </summary>
    public class RangeDomain : Domain
    {
        public double MinimumValue { get; set; }
        public double MaximumValue { get; set; }
    }

    public class FeatureType
    {
        public object Id { get; set; }
        public string Name { get; set; }
        public IDictionary<string, Domain> Domains { get; set; } = new Dictionary<string, Domain>();
    }

    public class FeatureLayerInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public GeometryType GeometryType { get; set; }
        public string ObjectIdField { get; set; }
        public string DisplayField { get; set; }
        public string TypeIdField { get; set; }
        public List<Field> Fields { get; set; } = new List<Field>();
        public IDictionary<object, FeatureType> FeatureTypes { get; set; } = new Dictionary<object, FeatureType>();

        // A layer's json: {id, name, geometryType, objectIdField, displayField, typeIdField, fields, types}.
        internal static FeatureLayerInfo Read(IDictionary<string, object> d) => new FeatureLayerInfo
        {
            Id = (int)d.Num("id"), Name = d.Str("name"), DisplayField = d.Str("displayField"), TypeIdField = d.Str("typeIdField"),
            GeometryType = Enum.TryParse((d.Str("geometryType") ?? "").Replace("esriGeometry", ""), out GeometryType type) ? type : GeometryType.Unknown,
            ObjectIdField = d.Str("objectIdField") ?? d.List("fields").Where(f => f.Str("type") == "esriFieldTypeOID").Select(f => f.Str("name")).FirstOrDefault(),
            Fields = d.List("fields").Select(ReadField).ToList(),
            FeatureTypes = d.List("types").ToDictionary(t => (object)t.Str("id"), t => new FeatureType
            {
                Id = t.Str("id"), Name = t.Str("name"),
                Domains = t.Obj("domains")?.ToDictionary(p => p.Key, p => ReadDomain(p.Value as IDictionary<string, object>)) ?? new Dictionary<string, Domain>()
            }),
        };

        internal static Field ReadField(IDictionary<string, object> f) => new Field
        {
            Name = f.Str("name"), Alias = f.Str("alias"), Length = (int)f.Num("length"), Editable = f.Bool("editable") ?? false, Domain = ReadDomain(f.Obj("domain")),
            Type = Enum.TryParse((f.Str("type") ?? "").Replace("esriFieldType", ""), out Field.FieldType fieldType) ? fieldType : Field.FieldType.Unknown,
        };

        static Domain ReadDomain(IDictionary<string, object> d)
        {
            if (d == null) return null;
            if (d.Str("type") == "codedValue")
                return new CodedValueDomain { CodedValues = d.List("codedValues").ToDictionary(c => c["code"], c => c.Str("name")) };
            var range = d.TryGetValue("range", out var r) ? ((System.Collections.IEnumerable)r).Cast<object>().Select(v => Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray() : new double[0];
            return range.Length == 2 ? new RangeDomain { MinimumValue = range[0], MaximumValue = range[1] } : null;
        }
    }

    public class AttachmentInfo { }

    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message) { }
    }
}
