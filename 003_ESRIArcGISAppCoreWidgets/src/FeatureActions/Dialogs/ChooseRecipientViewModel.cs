/*
 * Wraps one chat recipient, either a contact or a room, for display in a list, and takes its name
 * and icon from whichever of the two is set.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Matrix;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Dialogs
{
    using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

    internal class ChooseRecipientViewModel : ViewModel
    {
        public ChooseRecipientViewModel(Contact contact, Room room)
        {
            Contact = contact;
            Room = room;

            // A null contact means the room is used, so one of the two must be non-null. Example:
            // a contact with an empty DisplayName is shown by its bare JID.
            if (contact != null)
            {
                DisplayName = contact.DisplayName;
                if (String.IsNullOrEmpty(DisplayName))
                    DisplayName = contact.RosterItem.Jid.Bare;
            }
            else
                DisplayName = Room.RoomnNickname;
        }

        #region Properties

        public Contact Contact { get; set; }

        public Room Room { get; set; }

        public String DisplayName { get; private set; }

        public ImageSource Image
        {
            get
            {
                // Rooms get a fixed icon, and contacts get their avatar or else the unknown-user
                // image; a new BitmapImage is created on each read.
                if (Room != null)
                    return new BitmapImage(new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/ChatRoom16.png", UriKind.Relative));

                if (Contact.Avatar != null)
                    return Contact.Avatar;

                return new BitmapImage(new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/UnknownUser.png", UriKind.Relative));
            }
        }
        #endregion
    }
}
