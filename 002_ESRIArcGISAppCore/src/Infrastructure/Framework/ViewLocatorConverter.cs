using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Framework
{
    /// <summary>
    /// Shows a view model through its view: a ContentControl or an item template binds the view model
    /// with Converter={fw:ViewLocatorConverter}, and gets the view that ViewLocator finds for it.
    /// </summary>
    public class ViewLocatorConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : ViewLocator.LocateAndBind(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
