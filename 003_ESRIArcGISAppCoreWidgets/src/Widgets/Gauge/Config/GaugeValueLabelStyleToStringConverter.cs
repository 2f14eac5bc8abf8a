/*
 * Maps a GaugeValueLabelStyle value to its localized display name for bindings. Because
 * ProvideValue returns the instance itself, it can be written inline in XAML as a markup extension
 * rather than as a declared resource.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Gauge.Config
{
    class GaugeValueLabelStyleToStringConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast fails for a value that is not a GaugeValueLabelStyle. None, Percentage and
            // Value each return their own resource string, and any other value, including an
            // undefined numeric enum value, throws ArgumentOutOfRangeException.
            switch ((GaugeValueLabelStyle) value)
            {
                case GaugeValueLabelStyle.None:
                    return StringResources.None;
                case GaugeValueLabelStyle.Percentage:
                    return StringResources.Percentage;
                case GaugeValueLabelStyle.Value:
                    return StringResources.Value;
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
