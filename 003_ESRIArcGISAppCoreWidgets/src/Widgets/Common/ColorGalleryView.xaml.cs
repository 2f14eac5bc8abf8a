namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common
{
    /// <summary>
    /// Interaction logic for ColorGalleryView.xaml: a picked swatch sets the gallery's Color.
    /// </summary>
    internal partial class ColorGalleryView
    {
        public ColorGalleryView()
        {
            InitializeComponent();
        }
    }
}
