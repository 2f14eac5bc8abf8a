/*
 * Code-behind of the place finder settings window; it only loads its XAML.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.PlaceFinder.Config
{
    internal partial class PlaceFinderDialogView : Window
    {
        public PlaceFinderDialogView()
        {
            InitializeComponent();
        }
    }
}
