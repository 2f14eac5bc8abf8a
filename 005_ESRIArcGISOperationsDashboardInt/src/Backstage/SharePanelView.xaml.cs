using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    /// <summary>
    /// Shares the open view: with people (owner only), as a link, or by e-mail.
    /// </summary>
    internal partial class SharePanelView : UserControl
    {
        public SharePanelView()
        {
            InitializeComponent();
        }

        private void EmailButton_Click(object sender, RoutedEventArgs e)
        {
            ((SharePanelViewModel)DataContext).Email();
        }
    }
}
