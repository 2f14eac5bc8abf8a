using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    /// <summary>
    /// Interaction logic for MapStatusBarView.xaml
    /// </summary>
    public partial class MapStatusBarView : UserControl
    {
        /// <summary>
        /// Only loads the XAML layout; this class adds no behavior.
        /// </summary>
        public MapStatusBarView()
        {
            InitializeComponent();
        }
    }
}
