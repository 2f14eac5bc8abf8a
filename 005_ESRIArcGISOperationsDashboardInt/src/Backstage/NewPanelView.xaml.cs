using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    /// <summary>
    /// Starts a new, empty view laid out for desktop displays or for a tablet.
    /// </summary>
    internal partial class NewPanelView : UserControl
    {
        public NewPanelView()
        {
            InitializeComponent();
        }

        private void DesktopButton_Click(object sender, RoutedEventArgs e)
        {
            ((NewPanelViewModel)DataContext).CreateDesktopView();
        }

        private void TabletButton_Click(object sender, RoutedEventArgs e)
        {
            ((NewPanelViewModel)DataContext).CreateTabletView();
        }
    }
}
