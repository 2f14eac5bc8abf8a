using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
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
        private static readonly ConditionalWeakTable<object, FrameworkElement> Views = new ConditionalWeakTable<object, FrameworkElement>();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ViewOf(value);
        }

        /// <summary>
        /// A view model keeps its one view when the view showing it is built again: a view model
        /// that owns a control (a map widget's map, an add-in's web control) can't have it put into
        /// a second view while the first holds it. The view is taken from the place that showed it
        /// before.
        /// </summary>
        public static FrameworkElement ViewOf(object viewModel)
        {
            if (viewModel == null)
                return null;
            var view = Views.GetValue(viewModel, ViewLocator.LocateAndBind);
            var place = view.Parent as ContentControl;
            if (place != null)
                place.Content = null;
            return view;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
