using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Toolkit;

namespace ESRI.ArcGIS.AppCore.Infrastructure
{
    internal static class Extensions
    {
        public static SecureString ConvertToSecureString(this string text)
        {
            var secure = new SecureString();
            foreach (var c in text ?? "")
                secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }

        public static bool IsNumeric(this Field field)
        {
            var type = field.Type;
            return type == Field.FieldType.SmallInteger || type == Field.FieldType.Integer || type == Field.FieldType.Single || type == Field.FieldType.Double;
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
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        // Units of the map's coordinates, from its spatial reference.
        public static MapUnits GetMapUnits(this Map map)
        {
            var spatialReference = map.SpatialReference;
            if (spatialReference == null)
                return MapUnits.Undefined;
            if (spatialReference.WKID == WKIDs.Geographic || spatialReference.WKID == 0 && spatialReference.WKT != null && spatialReference.WKT.StartsWith("GEOGCS"))
                return MapUnits.DecimalDegrees;
            return spatialReference.WKT != null && spatialReference.WKT.Contains("UNIT[\"Foot") ? MapUnits.Feet : MapUnits.Meters;
        }

        // The url without its token parameter.
        public static string RemoveToken(string url)
        {
            return Regex.Replace(url, @"([?&])token=[^&#]*&?", "$1", RegexOptions.IgnoreCase).TrimEnd('?', '&');
        }

        public static byte[] UTF8ToBytes(this string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        // The enum value's [Description], else its [EnumMember] value, else its name.
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            if (description != null)
                return description.Description;
            var member = field == null ? null : (EnumMemberAttribute)Attribute.GetCustomAttribute(field, typeof(EnumMemberAttribute));
            return member != null ? member.Value : value.ToString();
        }
    }
}
