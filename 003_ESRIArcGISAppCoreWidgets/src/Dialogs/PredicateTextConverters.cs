/*
 * Static converters that turn predicate enums into localized display words, each passing its own
 * key prefix to PredicateText.Get. The same ExpressionOperator value gets different words
 * depending on whether it describes a plain comparison, a date, or a relative date in the past or
 * future.
 */
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    // The words of a predicate's description. Each text is the localized string named by a prefix
    // and the value's name, e.g. "ExpressionOperatorGreaterThan" or "RelativeDateUnitDays".

    internal static class ExpressionOperatorToStringConverter
    {
        public static string Convert(ExpressionOperator value)
        {
            return PredicateText.Get("ExpressionOperator", value);
        }
    }

    internal static class ExpressionOperatorToDateStringConverter
    {
        public static string ConvertDate(ExpressionOperator value)
        {
            // Same operator, date wording: only the key prefix differs from the plain converter.
            return PredicateText.Get("DateOperator", value);
        }
    }

    internal static class ExpressionOperatorToRelativeDatePastStringConverter
    {
        public static string ConvertRelativeDate(ExpressionOperator value)
        {
            // Past and future wordings of one operator differ only by prefix, so each needs its
            // own resource entry.
            return PredicateText.Get("RelativeDatePastOperator", value);
        }
    }

    internal static class ExpressionOperatorToRelativeDateFutureStringConverter
    {
        public static string ConvertRelativeDate(ExpressionOperator value)
        {
            return PredicateText.Get("RelativeDateFutureOperator", value);
        }
    }

    internal static class RelativeDateTypeToStringConverter
    {
        public static string Convert(RelativeDateType value)
        {
            return PredicateText.Get("RelativeDateType", value);
        }
    }

    internal static class RelativeDateUnitToStringConverter
    {
        public static string Convert(RelativeDateUnit value)
        {
            return PredicateText.Get("RelativeDateUnit", value);
        }
    }

    internal static class PredicateText
    {
        /// <summary>
        /// Builds the key as prefix plus value.ToString(), which for an enum is its name, or its
        /// number if undefined. For example, "DateOperator" plus GreaterThan looks up
        /// "DateOperatorGreaterThan". A null value adds nothing, leaving the bare prefix.
        /// </summary>
        public static string Get(string prefix, object value)
        {
            // GetString returns null when no resource has the key, and a null Culture means the
            // current UI culture is used.
            return StringResources.ResourceManager.GetString(prefix + value, StringResources.Culture);
        }
    }
}
