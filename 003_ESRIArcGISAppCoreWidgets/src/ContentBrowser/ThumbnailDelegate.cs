using System.Windows.Media.Imaging;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    /// <summary>
    /// Creates a thumbnail of the given size
    /// </summary>
    public delegate BitmapSource ThumbnailDelegate(int width, int height);
}
