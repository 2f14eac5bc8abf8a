/*
 * Invite window whose choose-contacts button calls ChooseContacts on the InviteUserDialogViewModel
 * it expects as DataContext.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom
{
    internal partial class InviteUserDialogView : Window
    {
        public InviteUserDialogView()
        {
            InitializeComponent();
        }

        private void ChooseContactsButton_Click(object sender, RoutedEventArgs e)
        {
            ((InviteUserDialogViewModel)DataContext).ChooseContacts();
        }
    }
}
