using System;
using System.Globalization;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Helpers
{
    /// <summary>
    /// Helper class for handling attribute conversions based on fields.
    /// </summary>
    internal class QueryAttributeHelper
    {
        /// <summary>
        /// Converts the specified attribute value to invariant string using the specified field.
        /// </summary>
        /// <param name="attributeValue">The attribute value.</param>
        /// <param name="field">The field.</param>
        /// <returns>Invariant string attribute value.</returns>
        public static string ConvertAttributeValueToInvariantString(object attributeValue, Field field)
        {
            // Null stays null in both directions, so an unset value never becomes text.
            if (attributeValue == null)
                return null;

            // Only numeric fields need culture-neutral text; other values pass through ToString().
            if (!field.IsNumeric())
                return attributeValue.ToString();

            object convertedValue = field.ConvertValue(attributeValue);

            // NOTE: Converting a decimal value using the .ToString() call is not equivalent 
            // to this method because .ToString() does not ever return 3.0123E-06 format
            string stringValue = null;
            // Float, double and decimal use the invariant culture, so the separator is always '.'.
            // For example, 1.5 stays "1.5" rather than "1,5" under a comma culture. Other types
            // fall back to ToString().
            if (convertedValue is float)
                stringValue = ((float)convertedValue).ToString(CultureInfo.InvariantCulture);
            else if (convertedValue is double)
                stringValue = ((double)convertedValue).ToString(CultureInfo.InvariantCulture);
            else if (convertedValue is decimal)
                stringValue = ((decimal)convertedValue).ToString(CultureInfo.InvariantCulture);
            else
                stringValue = convertedValue.ToString();

            return stringValue;
        }

        /// <summary>
        /// Converts the specified attribute value that is currently an invariant string using the specified field.
        /// </summary>
        /// <param name="attributeValue">The attribute value.</param>
        /// <param name="field">The field.</param>
        /// <returns>Attribute value in terms of the field.</returns>
        public static string ConvertAttributeValueFromInvariantString(string attributeValue, Field field)
        {
            if (attributeValue == null)
                return null;

            if (!field.IsNumeric())
                return attributeValue;

            string convertedValue;

            // Try to convert the value to the appropriate type
            try
            {
                // Text is parsed with the invariant culture but formatted with the current
                // culture, so "1.5" for a Double field becomes "1,5" under a comma culture.
                // Malformed or out-of-range text, such as "40000" for SmallInteger, throws and is
                // returned unchanged.
                switch (field.Type)
                {
                    case Field.FieldType.SmallInteger:
                        convertedValue = Convert.ToInt16(attributeValue, CultureInfo.InvariantCulture).ToString();
                        break;
                    case Field.FieldType.Integer:
                        convertedValue = Convert.ToInt32(attributeValue, CultureInfo.InvariantCulture).ToString();
                        break;
                    case Field.FieldType.Double:
                        convertedValue = Convert.ToDouble(attributeValue, CultureInfo.InvariantCulture).ToString();
                        break;
                    case Field.FieldType.Single:
                        // Parsed as double, then narrowed, so the result carries float precision.
                        float singleValue = (float)Convert.ToDouble(attributeValue, CultureInfo.InvariantCulture);
                        convertedValue = singleValue.ToString();
                        break;
                    // Numeric types not listed here come back unchanged.
                    default:
                        return attributeValue;
                }
            }
            catch
            {
                // In case there is a problem converting the value, just default to it as a string
                return attributeValue;
            }

            return convertedValue;
        }
    }
}
