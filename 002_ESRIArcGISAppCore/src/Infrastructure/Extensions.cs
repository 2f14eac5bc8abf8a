/*
 * Extension helpers for fields, domains, maps, enums and strings. Field helpers classify attribute
 * values and convert them by field type. Map helpers measure extents, test scale visibility and
 * find layers. String helpers move passwords in and out of SecureString and strip tokens from
 * urls.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Mapping;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.FeatureService;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Projection;
using ESRI.ArcGIS.Client.Toolkit;

namespace ESRI.ArcGIS.AppCore.Infrastructure
{
    internal static class Extensions
    {
        public static SecureString ConvertToSecureString(this string text)
        {
            var secure = new SecureString();
            // Null text gives an empty, read-only SecureString.
            foreach (var c in text ?? "")
                secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }

        public static bool IsNumeric(this Field field)
        {
            var type = field.Type;
            // Only these four types count as numeric; dates, object ids and strings do not.
            return type == Field.FieldType.SmallInteger || type == Field.FieldType.Integer || type == Field.FieldType.Single || type == Field.FieldType.Double;
        }

        public static string GetDisplayName(this Field field)
        {
            return string.IsNullOrEmpty(field.Alias) ? field.Name : field.Alias;
        }

        public static bool IsEditable(this Field field)
        {
            // Object id and global id fields are never editable, whatever the field's own flag
            // says.
            return field.Editable && field.Type != Field.FieldType.OID && field.Type != Field.FieldType.GlobalID;
        }

        // The value as the field's type holds it; null for null or empty text.
        public static object ConvertValue(this Field field, object value)
        {
            if (value == null || value is string && ((string)value).Length == 0)
                return null;
            var culture = CultureInfo.InvariantCulture;
            // Values are converted with the invariant culture, so "12.5" reads as 12.5 for a
            // Double field whatever the user's locale. Text that does not parse makes Convert
            // throw.
            switch (field.Type)
            {
                case Field.FieldType.SmallInteger: return Convert.ToInt16(value, culture);
                case Field.FieldType.Integer: case Field.FieldType.OID: return Convert.ToInt32(value, culture);
                case Field.FieldType.Single: return Convert.ToSingle(value, culture);
                case Field.FieldType.Double: return Convert.ToDouble(value, culture);
                case Field.FieldType.Date: return value is DateTime ? value : Convert.ToDateTime(value, culture);
                case Field.FieldType.String: return Convert.ToString(value, culture);
                default: return value;
            }
        }

        public static bool IsCodedValueDomain(this Domain domain)
        {
            return domain is CodedValueDomain;
        }

        public static bool IsRangeDomain(this Domain domain)
        {
            return domain is RangeDomain;
        }

        public static double GetRangeMinimum(this Domain domain)
        {
            // A non-range domain gives the full double range, so every value falls inside it.
            var range = domain as RangeDomain;
            return range != null ? range.MinimumValue : double.MinValue;
        }

        public static double GetRangeMaximum(this Domain domain)
        {
            var range = domain as RangeDomain;
            return range != null ? range.MaximumValue : double.MaxValue;
        }

        // The layer with the id, among the map's layers and the leaves of its group layers.
        public static Layer FindLayer(this Map map, string id)
        {
            // Group layers match on their own ID as well as through their leaves, and the first
            // match in map order wins; no match gives null.
            return map.Layers.SelectMany(l => l is GroupLayerBase ? new[] { l }.Concat(GroupLayerBase.EnumerateLeaves(((GroupLayerBase)l).ChildLayers)) : new[] { l }).FirstOrDefault(l => l.ID == id);
        }

        public static GraphicsLayer CreateFeedbackLayer(this Map map)
        {
            return MappingUtils.CreateFeedbackLayer(map);
        }

        // The width of the map's extent in meters, along the parallel through its center.
        public static int GetWidthInMeters(this Map map)
        {
            var extent = map.Extent;
            if (extent == null)
                return 0;
            var wkid = extent.SpatialReference == null ? 0 : extent.SpatialReference.WKID;
            if (wkid == WKIDs.Geographic)
                return (int)Math.Round(extent.Width * Math.PI * 6378137 / 180 * Math.Cos(extent.GetCenter().Y * Math.PI / 180));
            if (wkid == WKIDs.WebMercator || wkid == WKIDs.WebMercatorAuxiliarySphere || wkid == WKIDs.EpsgWebMercator)
                return (int)Math.Round(extent.Width * Math.Cos(((MapPoint)new WebMercator().ToGeographic(extent.GetCenter())).Y * Math.PI / 180));
            // Any other spatial reference returns its width unchanged, in its own units.
            return (int)Math.Round(extent.Width);
        }

        public static bool IsLayerInVisibleScaleRange(this Map map, Layer layer)
        {
            var resolution = map.Resolution;
            // A NaN resolution counts as visible, both bounds are inclusive, and a null layer is
            // never visible.
            return layer != null && (double.IsNaN(resolution) || resolution >= layer.MinimumResolution && resolution <= layer.MaximumResolution);
        }

        public static bool IsLayerInVisibleScaleRange(this Map map, LayerInfo layerInfo)
        {
            return layerInfo != null && map.IsLayerInVisibleScaleRange(layerInfo.MinScale, layerInfo.MaxScale);
        }

        // Scales of 0 set no limit.
        public static bool IsLayerInVisibleScaleRange(this Map map, double minimumScale, double maximumScale)
        {
            var scale = map.Scale;
            // Scale values are denominators, so the minimum scale is the most zoomed-out limit.
            // With a minimum of 50000 and a maximum of 1000, a scale of 20000 is visible and
            // 100000 is not. Negative limits also set no limit.
            return double.IsNaN(scale) || (minimumScale <= 0 || scale <= minimumScale) && (maximumScale <= 0 || scale >= maximumScale);
        }

        public static string ConvertToUnsecureString(this SecureString secure)
        {
            if (secure == null)
                return null;
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                // The unmanaged copy is zeroed and freed in finally, even if building the string
                // fails.
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        // Units of the map's coordinates, from its spatial reference.
        public static MapUnits GetMapUnits(this Map map)
        {
            var spatialReference = map.SpatialReference;
            if (spatialReference == null)
                return MapUnits.Undefined;
            // A WKID of 0 still counts as degrees when the WKT describes a geographic system.
            if (spatialReference.WKID == WKIDs.Geographic || spatialReference.WKID == 0 && spatialReference.WKT != null && spatialReference.WKT.StartsWith("GEOGCS"))
                return MapUnits.DecimalDegrees;
            // Any other reference is Meters unless its WKT names a foot unit; this includes a
            // reference with no WKT.
            return spatialReference.WKT != null && spatialReference.WKT.Contains("UNIT[\"Foot") ? MapUnits.Feet : MapUnits.Meters;
        }

        // The url without its token parameter.
        public static string RemoveToken(string url)
        {
            // The token parameter and one following & are replaced by the separator that came
            // before it, then a trailing ? or & is trimmed. So a?token=x&b=1 gives a?b=1,
            // a?b=1&token=x gives a?b=1, and a?token=x gives a. Matching ignores case and stops at
            // #.
            return Regex.Replace(url, @"([?&])token=[^&#]*&?", "$1", RegexOptions.IgnoreCase).TrimEnd('?', '&');
        }

        public static byte[] UTF8ToBytes(this string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        // The enum value's [Description], else its [EnumMember] value, else its name.
        public static string GetDescription(this Enum value)
        {
            // A combination of flags has no single field, so it falls through to ToString.
            var field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            if (description != null)
                return description.Description;
            var member = field == null ? null : (EnumMemberAttribute)Attribute.GetCustomAttribute(field, typeof(EnumMemberAttribute));
            return member != null ? member.Value : value.ToString();
        }
    }
}
