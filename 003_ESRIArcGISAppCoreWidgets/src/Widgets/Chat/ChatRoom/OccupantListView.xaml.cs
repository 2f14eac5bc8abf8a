using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom
{
    internal partial class OccupantListView : UserControl
      {
            /// <summary>
            /// Only loads the XAML; the behaviour is in OccupantListViewModel.
            /// </summary>
            public OccupantListView()
            {
                  InitializeComponent();
            }
      }
}
