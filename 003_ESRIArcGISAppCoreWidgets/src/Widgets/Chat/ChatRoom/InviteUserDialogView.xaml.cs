using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom
{
    internal partial class InviteUserDialogView : Window
    {
        public InviteUserDialogView()
        {
            InitializeComponent();
        }
    }
}
