using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    /// <summary>
    /// Interaction logic for MapStatusBarView.xaml
    /// </summary>
    public partial class MapStatusBarView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout; the zoom buttons call the status bar's zoom methods.
        /// </summary>
        public MapStatusBarView()
        {
            InitializeComponent();
        }

        private MapStatusBarViewModel ViewModel
        {
            get { return (MapStatusBarViewModel)DataContext; }
        }

        private void ZoomHome_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ZoomHome();
        }

        private void ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ZoomIn();
        }

        private void ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ZoomOut();
        }
    }
}
