/*
 * Code-behind for the coordinate display setting view, whose button hands the work to the view
 * model.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config
{
    internal partial class CoordinateDisplaySettingView : UserControl
    {
        public CoordinateDisplaySettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast requires DataContext to be a CoordinateDisplaySettingViewModel, and it throws
        /// otherwise.
        /// </summary>
        private void Configure_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((CoordinateDisplaySettingViewModel)DataContext).Configure();
        }
    }
}
