/*
 * Builds default display formats for feature fields and turns web map date format names into .NET
 * custom date pattern strings. CreateDefaultFieldInfoFormat picks a FormatInfo from the field's
 * type, and for date fields it sets the name "shortDate", which GetDateFormatString later maps to
 * "M/d/yyyy". Both methods are static and keep no state, so they can be called in any order.
 */
using Client = ESRI.ArcGIS.Client;
using System;
using FeatureService = ESRI.ArcGIS.Client.FeatureService;
using WebMap = ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Webmap
{
    /// <summary>
    /// Helpers for default field formats and date format strings used by web maps.
    /// </summary>
    static class Util
    {
        #region Public Methods

        public static WebMap.FormatInfo CreateDefaultFieldInfoFormat(Client.Field field)
        {
            // A coded value domain is checked before the type, so an integer field with such a
            // domain gets null and no number format.
            if (field.Domain is FeatureService.CodedValueDomain)
                return null;

            switch (field.Type)
            {
                case Client.Field.FieldType.Integer:
                case Client.Field.FieldType.SmallInteger:
                    {
                        // Integer types show no decimals and use digit grouping, so 1234 displays
                        // as a whole number with a separator.
                        return new WebMap.FormatInfo()
                        {
                            NumDecimalPlaces = 0,
                            ShowDigitSeparator = true
                        };
                    }
                case Client.Field.FieldType.Double:
                case Client.Field.FieldType.Single:
                    {
                        // Floating point types are rounded to two decimal places, so 3.14159 shows
                        // as 3.14.
                        return new WebMap.FormatInfo()
                        {
                            NumDecimalPlaces = 2,
                            ShowDigitSeparator = true,
                        };
                    }
                case Client.Field.FieldType.Date:
                    // Only the format name is stored here; GetDateFormatString turns it into a
                    // pattern.
                    return new WebMap.FormatInfo()
                    {
                        DateFormat = "shortDate"
                    };
                // Any other field type, such as string, gets null and so no explicit format.
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Names are matched exactly and case-sensitively; any unknown name, including null, gets
        /// the same pattern as shortDate.
        /// </summary>
        public static string GetDateFormatString(string dateFormatString)
        {
            string dateFormat = dateFormatString;
            if (dateFormatString == "shortDate")
            {
                dateFormat = "M/d/yyyy";
            }
            else if (dateFormatString == "shortDateLE")
            {
                // Names containing LE put the day before the month.
                dateFormat = "d/M/yyyy";
            }
            else if (dateFormatString == "longMonthDayYear")
            {
                dateFormat = "MMMM d, yyyy";
            }
            else if (dateFormatString == "dayShortMonthYear")
            {
                dateFormat = "d MMM yyyy";
            }
            else if (dateFormatString == "longDate")
            {
                dateFormat = "dddd, MMMM d, yyyy";
            }
            else if (dateFormatString == "shortDateShortTime")
            {
                // hh with tt is a 12-hour clock with an AM or PM marker; names ending in 24 use HH
                // for a 24-hour clock instead.
                dateFormat = "M/d/yyyy hh:mm tt";
            }
            else if (dateFormatString == "shortDateLEShortTime")
            {
                dateFormat = "d/M/yyyy hh:mm tt";
            }
            else if (dateFormatString == "shortDateLEShortTime24")
            {
                dateFormat = "d/M/yyyy HH:mm";
            }
            else if (dateFormatString == "shortDateLongTime")
            {
                dateFormat = "M/d/yyyy hh:mm:ss tt";
            }
            else if (dateFormatString == "shortDateLELongTime")
            {
                dateFormat = "d/M/yyyy hh:mm:ss tt";
            }
            else if (dateFormatString == "shortDateShortTime24")
            {
                dateFormat = "M/d/yyyy HH:mm";
            }
            else if (dateFormatString == "shortDateLongTime24")
            {
                dateFormat = "M/d/yyyy HH:mm:ss";
            }
            else if (dateFormatString == "shortDateLELongTime24")
            {
                dateFormat = "d/M/yyyy HH:mm:ss";
            }
            else if (dateFormatString == "longMonthYear")
            {
                dateFormat = "MMMM yyyy";
            }
            else if (dateFormatString == "shortMonthYear")
            {
                dateFormat = "MMM yyy";
            }
            else if (dateFormatString == "year")
            {
                dateFormat = "yyyy";
            }
            else if (dateFormatString == "longMonthDayYearTime")
            {
                // Here h gives the hour without a leading zero, unlike the hh patterns above.
                dateFormat = "MMMM d, yyyy h:mm tt";
            }
            else
            {
                dateFormat = "M/d/yyyy";
            }

            return dateFormat;
        }

        #endregion
    }
}
