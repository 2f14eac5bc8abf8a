using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    /// <summary>
    /// DateTimeFormatConverter
    /// </summary>
    public class DateTimeFormatConverter : System.Windows.Markup.MarkupExtension, System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Provide the value for the converter.
        /// </summary>
        /// <param name="serviceProvider">Service provider.</param>
        /// <returns>Value of converter.</returns>        
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// Convert a DateTime, or a number of milliseconds since the epoch, to a local date and time string
        /// </summary>
        /// <param name="value">value passed in from view</param>
        /// <param name="targetType">NA</param>
        /// <param name="parameter">NA</param>
        /// <param name="culture">default culture in info</param>
        /// <returns>local date and time string in view, or an empty string</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null binding value shows as an empty string rather than a date.
            if (value == null) return "";

            // DateTime values are only shifted to local time; a Kind of Unspecified is treated as
            // local by ConvertTime.
            if (value is System.DateTime)
            {
                DateTime v = System.TimeZoneInfo.ConvertTime((DateTime)value, TimeZoneInfo.Local);
                return v.ToString();
            }

            // Anything else is read through its string form, so numeric strings work as well as
            // numbers. Unparseable input shows as an empty string instead of throwing.
            double v0 = 0;
            if (!double.TryParse(value.ToString(), out v0))
                return "";

            return Convert(v0).ToString();
        }

        /// <summary>
        /// Treats the number as milliseconds after Util.Epoch and returns local time. For example,
        /// 86400000 is one day after the epoch, then shifted by the local offset.
        /// </summary>
        public static System.DateTime Convert(double milliseconds)
        {
            System.DateTime dt = Util.Epoch;
            dt = dt.AddMilliseconds(milliseconds);

            return System.TimeZoneInfo.ConvertTime(dt, TimeZoneInfo.Local);
        }

        /// <summary>
        /// Inverse of Convert(double): moves the time to UTC before subtracting the epoch, so local
        /// and UTC inputs for the same instant give the same milliseconds.
        /// </summary>
        public static double ConvertBack(System.DateTime dateTime)
        {
            return TimeZoneInfo.ConvertTime(dateTime, System.TimeZoneInfo.Utc).Subtract(Util.Epoch).TotalMilliseconds;
        }

        public object ConvertBack(object value, Type typeName, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }        
    }

    /// <summary>
    /// BooleanOrConverter
    /// </summary>
    public class BooleanOrConverter : System.Windows.Markup.MarkupExtension, System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Provide the value for the converter.
        /// </summary>
        /// <param name="serviceProvider">Service provider.</param>
        /// <returns>Value of converter.</returns>        
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }        

        /// <summary>
        /// True as soon as any value is the boolean true. Non-bool values, such as
        /// DependencyProperty.UnsetValue during binding, are ignored. An empty array gives false.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            foreach (object value in values)
            {
                if (value is bool)
                {
                    if((bool)value==true)
                        return true;
                }
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// BoolToDoubleConverter
    /// </summary>
    public class BoolToDoubleConverter:System.Windows.Markup.MarkupExtension, System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Provide the value for the converter.
        /// </summary>
        /// <param name="serviceProvider">Service provider.</param>
        /// <returns>Value of converter.</returns>        
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// The parameter holds two numbers separated by a comma, for true and false. "1,0.3" gives
        /// 1.0 for true and 0.3 for false. Without a parameter the result is 0.0.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null)
            {
                return 0.0;
            }

            string[] token = ((string)parameter).Split(',');
            string sValue = (bool)value ? token[0] : token[1];

            // Parsing uses the invariant culture, not the converter's culture argument.
            return double.Parse(sValue, System.Globalization.CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type typeName, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
