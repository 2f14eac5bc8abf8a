using System.Windows;

namespace ESRI.ArcGIS.OperationsDashboard.Internal
{
    static class Screen
    {
        /// <summary>
        /// True when the bounds overlap the area all monitors cover together.
        /// </summary>
        public static bool IsVisible(Rect rect)
        {
            var desktop = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
                SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
            return desktop.IntersectsWith(rect);
        }
    }
}
