// Stand-in for the mapping runtime's feature service descriptions (values only).
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Client.Tasks;

namespace ESRI.ArcGIS.Client.FeatureService
{
    public abstract class Domain
    {
        public string Name { get; set; }
        public bool IsCodedValueDomain() => this is CodedValueDomain;
        public bool IsRangeDomain() => this is RangeDomain;
        public double GetRangeMinimum() => (this as RangeDomain)?.MinimumValue ?? double.MinValue;
        public double GetRangeMaximum() => (this as RangeDomain)?.MaximumValue ?? double.MaxValue;
    }

    public class CodedValueDomain : Domain
    {
        public IDictionary<object, string> CodedValues { get; set; } = new Dictionary<object, string>();
    }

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
    }

    public class AttachmentInfo
    {
        public string Name { get; set; }
        public string ContentType { get; set; }
        public Uri Uri { get; set; }
    }

    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message) { }
    }
}
