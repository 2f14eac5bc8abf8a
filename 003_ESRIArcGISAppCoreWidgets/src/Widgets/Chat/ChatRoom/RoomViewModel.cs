/*
 * Bundles one entered Room with a messaging pane and an occupant list. Activation, deactivation
 * and the active flag are passed down to these panes, so the tab's screen lifecycle drives both.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom
{
    /// <summary>
    /// One tab per room entered, pairing the message pane with the occupant list.
    /// </summary>
    internal class RoomViewModel : ViewModel, IScreen
    {
        private bool _isActive;

        public RoomViewModel(MainViewModel mainViewModel, Room room)
        {
            Room = room;
            Messaging = new MessagingViewModel(mainViewModel, room);
            // Set after Room, which the occupant list reads.
            Occupants = new OccupantListViewModel(mainViewModel, this);
        }

        public Room Room { get; private set; }

        public MessagingViewModel Messaging { get; private set; }

        public OccupantListViewModel Occupants { get; private set; }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                SetProperty(ref _isActive, value);
                // The flag is copied onto Messaging every time it is set, even when unchanged.
                Messaging.IsActive = _isActive;
            }
        }

        public void Activate()
        {
            Messaging.Activate();
            Occupants.Activate();
            // Room configuration setup runs only after both panes are active.
            Messaging.SetupConfigureRoom();
        }

        public void Deactivate()
        {
            Messaging.Deactivate();
            Occupants.Deactivate();
        }
    }
}
