/*
 * Gives access to the widgets' shared XAML resource dictionary. It loads the dictionary from this
 * assembly on first use and returns the same instance afterwards.
 */
using System;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Resources
{
    internal static class AppResources
    {
        private static ResourceDictionary _dictionary;

        public static ResourceDictionary Dictionary
        {
            get
            {
                return _dictionary ?? (_dictionary = (ResourceDictionary)Application.LoadComponent(
                    new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/AppResources.xaml", UriKind.Relative)));
            }
        }
    }
}
