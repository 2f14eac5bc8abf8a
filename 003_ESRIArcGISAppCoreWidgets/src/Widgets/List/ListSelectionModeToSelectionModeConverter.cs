/*
 * Two-way binding converter between the widget's list selection mode and the WPF SelectionMode,
 * and it can be used inline in XAML because it is also a markup extension.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.List
{
    internal class ListSelectionModeToSelectionModeConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Returns the same instance, so the XAML markup extension itself becomes the converter and
        /// needs no separate resource.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// Plain cast of the boxed value, so a null input or a value of the wrong type throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
 	        return (SelectionMode)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (ESRI.ArcGIS.AppCore.Widgets.Models.ListSelectionMode)value;
        }
    }
}
