/*
 * Code-behind for the room's occupant list; the add-as-contact handler reads the clicked element's
 * DataContext, which is that row's OccupantViewModel.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom
{
    internal partial class OccupantListView : UserControl
      {
            public OccupantListView()
            {
                  InitializeComponent();
            }

            private void AddAsContactButton_Click(object sender, System.Windows.RoutedEventArgs e)
            {
                  ((OccupantViewModel)((System.Windows.FrameworkElement)sender).DataContext).AddAsContact();
            }
      }
}
