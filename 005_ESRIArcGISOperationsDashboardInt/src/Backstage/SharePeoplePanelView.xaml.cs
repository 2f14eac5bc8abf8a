using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    /// <summary>
    /// Who may see the open view (everyone, the organisation, groups), and the items it uses.
    /// </summary>
    internal partial class SharePeoplePanelView : UserControl
    {
        public SharePeoplePanelView()
        {
            InitializeComponent();
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            ((SharePeoplePanelViewModel)DataContext).Ok();
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            ((SharePeoplePanelViewModel)DataContext).CopyLinkToClipboard();
        }

        private void DetailsButton_Click(object sender, RoutedEventArgs e)
        {
            ((ReferencedItemViewModel)((FrameworkElement)sender).DataContext).ShowDetails();
        }
    }
}
