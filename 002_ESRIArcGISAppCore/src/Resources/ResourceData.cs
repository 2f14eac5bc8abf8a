/*
 * Loads the assembly's shared resource dictionary from its xaml on first read and returns the same
 * instance afterwards.
 */
using System;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Resources
{
    internal static class ResourceData
    {
        private static ResourceDictionary _dictionary;

        public static ResourceDictionary Dictionary
        {
            get
            {
                // The cast throws if the loaded xaml's root isn't a ResourceDictionary.
                return _dictionary ?? (_dictionary = (ResourceDictionary)Application.LoadComponent(
                    new Uri("/ESRI.ArcGIS.AppCore;component/Resources/ResourceData.xaml", UriKind.Relative)));
            }
        }
    }
}
