/*
 * Invitation window; its code only loads the XAML layout.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom
{
    internal partial class InvitationDialogView : Window
    {
        public InvitationDialogView()
        {
            InitializeComponent();
        }
    }
}
