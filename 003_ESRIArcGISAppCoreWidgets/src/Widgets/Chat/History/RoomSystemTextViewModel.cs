/*
 * Builds the text of a room system notice: a message body, a topic change, or an occupant entering
 * or leaving the room.
 */
using System.Diagnostics.CodeAnalysis;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using Matrix.Xmpp.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History
{
    class RoomSystemTextViewModel : ViewModel
    {
        private string _message;

        public RoomSystemTextViewModel([SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")] Message message)
        {
            // A message with no body is treated as a topic change and shows its subject through
            // the topic-change format.
            if (message.Body != null)
                Message = message.Body;
            else
                Message = string.Format(StringResources.TopicChangeFormat, message.Subject);
        }

        public RoomSystemTextViewModel(Occupant occupant, bool entered)
        {
            // The displayed name is the title-cased resource part of the occupant's JID. entered
            // selects the entered-room wording, and false selects the left-room wording.
            if (entered)
                Message = string.Format(StringResources.OccupantEnteredRoomFormat, occupant.Jid.Resource.ToTitleCase());
            else
                Message = string.Format(StringResources.OccupantLeftRoomFormat, occupant.Jid.Resource.ToTitleCase());
        }

        public string Message
        {
            get
            {
                return _message;
            }

            set
            {
                SetProperty(ref _message, value, "Message");
            }
        }
    }
}
