/*
 * Its button calls DirectionsViewModel.GetDirections, which opens the directions toolbar on the
 * map unless one is already showing.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Directions
{
    /// <summary>
    /// Interaction logic for DirectionsView.xaml
    /// </summary>
    partial class DirectionsView
    {
        public DirectionsView()
        {
            InitializeComponent();
        }

        private void Directions_Click(object sender, RoutedEventArgs e)
        {
            ((DirectionsViewModel)DataContext).GetDirections();
        }
    }
}
