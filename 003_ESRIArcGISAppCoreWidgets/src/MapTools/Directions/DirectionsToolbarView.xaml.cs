/*
 * Forwards the Clear and Close clicks to the DirectionsToolbarViewModel in DataContext. Clear maps
 * to ClearResult, not to a method named Clear.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Directions
{
    /// <summary>
    /// Interaction logic for DirectionsToolbarView.xaml
    /// </summary>
    partial class DirectionsToolbarView
    {
        public DirectionsToolbarView()
        {
            InitializeComponent();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            ((DirectionsToolbarViewModel)DataContext).ClearResult();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            ((DirectionsToolbarViewModel)DataContext).Close();
        }
    }
}
