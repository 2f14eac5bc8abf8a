/*
 * Turns an IndicatorType into its localized label for XAML bindings; only the forward direction
 * works.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Indicator.Config
{
    internal class IndicatorTypeToStringConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Returning the instance itself lets XAML use the converter inline as a markup extension,
        /// with no need to declare it as a resource.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed directly, so a null or non-IndicatorType value fails here. An
            // enum value other than the two known members throws ArgumentOutOfRangeException.
            switch ((IndicatorType)value)
            {
                case IndicatorType.TwoState:
                    return StringResources.TwoStateIndicator;
                case IndicatorType.ThreeState:
                    return StringResources.ThreeStateIndicator;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Labels are display-only and are never parsed back into an IndicatorType.
            throw new NotSupportedException();
        }
    }
}
