/*
 * Holds the invitee text and message for a room invitation. OK is enabled once the invitee text is
 * non-empty, and a contacts dialog can fill that text.
 */
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom
{
    /// <summary>
    /// Who to invite to a room (JIDs separated by semicolons, typed or chosen from the contacts)
    /// and the invitation's message.
    /// </summary>
    internal class InviteUserDialogViewModel : DialogViewModel
    {
        private readonly UserSession _userSession;
        private string _user;
        private string _message;

        public InviteUserDialogViewModel(UserSession userSession)
        {
            _userSession = userSession;
        }

        public string User
        {
            get { return _user; }
            set
            {
                SetProperty(ref _user, value);
                // CanOk reads User, so every change re-raises it.
                NotifyPropertyChanged(() => CanOk);
            }
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public override bool CanOk
        {
            get { return !string.IsNullOrEmpty(User); }
        }

        public void ChooseContacts()
        {
            var dialog = new ChooseContactsDialogViewModel(_userSession);
            // A cancelled or closed contacts dialog leaves User as it was.
            if (DialogManager.ShowDialog(dialog, this) != true)
                return;

            // Checked contacts replace what was typed, joined by bare JID with ';'. For example,
            // two checked contacts give their two bare JIDs with one semicolon between them.
            User = string.Join(";", dialog.Contacts.Where(c => c.IsIncluded).Select(c => c.Contact.RosterItem.Jid.Bare));
        }
    }
}
