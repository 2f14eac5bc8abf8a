using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom
{
    /// <summary>
    /// An invitation to a room, to accept (Ok) or refuse. The inviter is shown by contact name
    /// when in the roster.
    /// </summary>
    internal class InvitationDialogViewModel : DialogViewModel
    {
        public InvitationDialogViewModel(UserSession userSession, string roomId, string roomNickname, string from, string reason)
        {
            RoomId = roomId;
            RoomNickname = roomNickname;
            Reason = reason;
            var contact = userSession.Contacts.FirstOrDefault(c => c.RosterItem.Jid.Bare == new Matrix.Jid(from).Bare);
            From = contact == null ? from : contact.DisplayName;
        }

        public string RoomId { get; private set; }

        public string RoomNickname { get; private set; }

        public string From { get; private set; }

        public string Reason { get; private set; }
    }
}
