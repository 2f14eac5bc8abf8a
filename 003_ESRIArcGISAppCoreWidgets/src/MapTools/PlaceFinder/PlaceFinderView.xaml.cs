using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.PlaceFinder
{
    internal partial class PlaceFinderView : UserControl
    {
        public PlaceFinderView()
        {
            // The named results popup is null until this runs.
            InitializeComponent();
        }
    }
}
