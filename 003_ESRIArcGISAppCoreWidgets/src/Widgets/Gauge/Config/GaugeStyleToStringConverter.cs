/*
 * Maps a GaugeStyle value to its localized display name for XAML bindings. Because ProvideValue
 * returns the instance itself, the converter can be written inline as a markup extension instead
 * of being declared as a resource first.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Gauge.Config
{
    class GaugeStyleToStringConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// The value is cast straight to GaugeStyle, so a value of another type fails at the cast.
        /// Each of the three handled styles returns its own resource string, and any other enum
        /// value throws ArgumentOutOfRangeException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((GaugeStyle) value)
            {
                case GaugeStyle.HalfDonut:
                    return StringResources.HalfDonut;
                case GaugeStyle.Horizontal:
                    return StringResources.Horizontal;
                case GaugeStyle.Vertical:
                    return StringResources.Vertical;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
