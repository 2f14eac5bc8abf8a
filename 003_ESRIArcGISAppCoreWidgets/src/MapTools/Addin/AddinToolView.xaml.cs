namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Addin
{
    using System.Windows.Controls;

    internal partial class AddinToolView : UserControl
    {
        public AddinToolView()
        {
            // Loads the XAML, which declares no child elements.
            InitializeComponent();
        }
    }
}
