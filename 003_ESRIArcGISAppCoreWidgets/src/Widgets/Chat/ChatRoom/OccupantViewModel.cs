/*
 * Wraps one room occupant for the list and offers to start a direct message or add the occupant as
 * a contact. The occupant's real address, when known, is read from the MUC user item of its stored
 * presence and may be null.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using Matrix.Xmpp.Muc.User;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom
{
      internal class OccupantViewModel : ViewModel
      {
            private MainViewModel _mainViewModel;
            private OccupantListViewModel _occupantListViewModel;

            public OccupantViewModel(MainViewModel mainViewModel, OccupantListViewModel occupantListViewModel, Occupant occupant)
            {
                  _mainViewModel = mainViewModel;
                  _occupantListViewModel = occupantListViewModel;
                  Occupant = occupant;
                  // In a room Jid the resource is the occupant's nickname; it is title-cased for
                  // display.
                  DisplayName = occupant.Jid.Resource.ToTitleCase();
            }

            public Occupant Occupant { get; internal set; }

            public string DisplayName { get; private set; }

            /// <summary>
            /// Does nothing for the user's own entry. An existing contact matching the real address
            /// is used first; otherwise the session creates a contact from the room Jid.
            /// InternalPresence and its MucUser item must be set.
            /// </summary>
            public void StartDirectMessage()
            {
                  if (Occupant.Self)
                        return;

                  Contact contact = null;

                  if (Occupant.InternalPresence.MucUser.Item.Jid != null)
                        contact = _mainViewModel.FindContact(Occupant.InternalPresence.MucUser.Item.Jid);

                  if (contact == null)
                        contact = _mainViewModel.UserSession.CreateContactForRoomOccupant(Occupant.Jid);

                  _mainViewModel.StartDirectMessage(contact);
            }

            public bool CanStartDirectMessage
            {
                  get
                  {
                        if (Occupant.Self)
                              return false;

                        return true;
                  }
            }

            public void AddAsContact()
            {
                  // Does nothing if a contact with the real address already exists; the
                  // title-cased nickname becomes the contact name.
                  if(_mainViewModel.FindContact(Occupant.InternalPresence.MucUser.Item.Jid) == null)
                        _mainViewModel.UserSession.AddContact(Occupant.InternalPresence.MucUser.Item.Jid, DisplayName);
            }

            /// <summary>
            /// False when the real address is unknown or already belongs to a contact.
            /// </summary>
            public bool CanAddAsContact
            {
                  get
                  {
                        if (Occupant.InternalPresence.MucUser.Item.Jid == null)
                              return false;

                        if (_mainViewModel.FindContact(Occupant.InternalPresence.MucUser.Item.Jid) != null)
                              return false;

                        return true;;
                  }
            }
      }
}
