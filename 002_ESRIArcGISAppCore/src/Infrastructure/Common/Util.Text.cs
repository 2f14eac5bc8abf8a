using System.Globalization;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    internal static partial class Util
    {
        // Each word capitalised in the current culture ("john smith" -> "John Smith"); null stays null.
        public static string ToTitleCase(this string text)
        {
            return text == null ? null : CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text);
        }
    }
}
