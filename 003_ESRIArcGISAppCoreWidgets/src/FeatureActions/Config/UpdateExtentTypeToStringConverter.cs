/*
 * Turns an UpdateExtentType into its localized display string for WPF bindings. Because it is also
 * a markup extension, XAML can use it inline without declaring a resource.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Config
{
    internal class UpdateExtentTypeToStringConverter : MarkupExtension, IValueConverter
    {

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns this same instance, so each XAML use gets the converter itself.
            return this;
        }
        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed UpdateExtentType; any enum value other than the three
            // listed reaches the default branch and throws.
            switch ((UpdateExtentType)value)
            {

                case UpdateExtentType.None:
                    return StringResources.HighlightExtentNone;
                case UpdateExtentType.Pan:
                    return StringResources.HighlightExtentPan;
                case UpdateExtentType.Zoom:
                    return StringResources.HighlightExtentZoom;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            // Bindings that use this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
