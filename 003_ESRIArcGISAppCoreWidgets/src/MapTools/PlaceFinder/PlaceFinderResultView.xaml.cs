/*
 * Code-behind for the result view that only loads its XAML.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.PlaceFinder
{
    internal partial class PlaceFinderResultView : UserControl
    {
        public PlaceFinderResultView()
        {
            InitializeComponent();
        }
    }
}
