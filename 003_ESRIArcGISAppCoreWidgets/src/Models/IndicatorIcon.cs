/*
 * Maps an icon enum value to the application resource named after it, giving null when that
 * resource is not a Geometry.
 */
using System.Windows;
using System.Windows.Media;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    internal class IndicatorIcon
    {
        public IndicatorIconType Icon { get; set; }

        public Geometry Geometry
        {
            get { return Application.Current.Resources[Icon.ToString()] as Geometry; }
        }
    }
}
