/*
 * WPF user control whose button click calls Open on the PortalItemDetailsViewModel held in its
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    /// <summary>
    /// Interaction logic for PortalItemDetailsView.xaml
    /// </summary>
    public partial class PortalItemDetailsView : UserControl
    {
        public PortalItemDetailsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext must already be a PortalItemDetailsViewModel when clicked; null or another
        /// type throws on the cast.
        /// </summary>
        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            ((PortalItemDetailsViewModel)DataContext).Open();
        }
    }
}
