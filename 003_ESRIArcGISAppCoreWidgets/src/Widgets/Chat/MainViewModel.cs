/*
 * Keeps a set of open chat tabs in step with a user session and mirrors them to the chat widget.
 * The constructor subscribes to the session's Messages and Rooms collections and adds a chat tab
 * first. Direct-message and room tabs are then added when messages or rooms arrive, when an
 * invitation is accepted, or through the start and join calls. Each AddTab and RemoveTab rebuilds
 * the widget's Conversations list, and each change of SelectedTab moves the IsActive flag and the
 * widget's ActiveConversation. Deactivate tears all of this down and drops the session and widget
 * references, so it has to be the last call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal class MainViewModel : ViewModel, IScreen
    {
        #region Private Variables

        /// <summary>
        /// Tabs in insertion order. The widget's Conversations array follows this order, and the
        /// Find methods return the first match in it.
        /// </summary>
        private ObservableCollection<ViewModel> _tabs;
        private ChatTabViewModel _chatTabViewModel;
        private ViewModel _selectedTab;

        #endregion Private Variables

        #region Constructor

        public MainViewModel(ChatWidgetViewModel chatWidgetViewModel, UserSession userSession)
        {
            ChatWidgetViewModel = chatWidgetViewModel;
            UserSession = userSession;
            UserSession.Messages.CollectionChanged += Messages_CollectionChanged;
            UserSession.Rooms.CollectionChanged += Rooms_CollectionChanged;
            _tabs = new ObservableCollection<ViewModel>();

            _chatTabViewModel = new ChatTabViewModel(ChatWidgetViewModel, this);
            AddTab(_chatTabViewModel);
        }

        #endregion Constructor

        #region Public Properties

        public ChatWidgetViewModel ChatWidgetViewModel { get; private set; }

        public ReadOnlyObservableCollection<ViewModel> Tabs
        {
            // Each read builds a new read-only wrapper, but every wrapper is a view over the same
            // _tabs, so later adds and removes show through it.
            get { return new ReadOnlyObservableCollection<ViewModel>(_tabs); }
        }

        public ViewModel SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                // The old tab is marked inactive before the switch. Only direct-message and room
                // tabs carry IsActive, so the chat tab and null are passed over.
                if (_selectedTab is DirectMessageViewModel)
                {
                    ((DirectMessageViewModel)_selectedTab).IsActive = false;
                }
                else if (_selectedTab is RoomViewModel)
                {
                    ((RoomViewModel)_selectedTab).IsActive = false;
                }

                SetProperty(ref _selectedTab, value, "SelectedTab");

                if (_selectedTab is DirectMessageViewModel)
                {
                    ((DirectMessageViewModel)_selectedTab).IsActive = true;
                }
                else if (_selectedTab is RoomViewModel)
                {
                    ((RoomViewModel)_selectedTab).IsActive = true;
                }

                // This runs on every set, even when the same tab is assigned again.
                UpdateWidgetActiveConversation();
            }
        }

        public UserSession UserSession { get; private set; }

        #endregion Public Properties

        #region Tabs

        public void AddTab(ViewModel tab)
        {
            // Null is ignored, so lookups that found nothing can be passed in directly, as
            // Rooms_CollectionChanged does.
            if (tab == null)
            {
                return;
            }

            // An IScreen tab is activated before it is added here and deactivated before it is
            // removed in RemoveTab, which keeps the two calls paired.
            if (tab is IScreen)
            {
                ((IScreen)tab).Activate();
            }

            _tabs.Add(tab);

            UpdateWidgetConversations();
        }

        public void RemoveTab(ViewModel tab)
        {
            if (tab == null)
            {
                return;
            }

            if (tab is IScreen)
            {
                ((IScreen)tab).Deactivate();
            }

            _tabs.Remove(tab);

            UpdateWidgetConversations();
        }

        private void UpdateWidgetConversations()
        {
            // Example: tabs [chat, direct message with a@x, room r@conf] give ["a@x", "r@conf"].
            // The chat tab adds nothing, so with only the chat tab open the array is empty.
            var conversations = new List<string>();

            foreach (ViewModel tab in _tabs)
            {
                if (tab is DirectMessageViewModel)
                {
                    conversations.Add((string)((DirectMessageViewModel)tab).Messaging.Contact.RosterItem.Jid);
                }
                else if (tab is RoomViewModel)
                {
                    conversations.Add((string)((RoomViewModel)tab).Room.RoomId);
                }
            }

            ChatWidgetViewModel.Conversations = conversations.ToArray();
        }

        private void UpdateWidgetActiveConversation()
        {
            if (SelectedTab is DirectMessageViewModel)
            {
                ChatWidgetViewModel.ActiveConversation = (string)((DirectMessageViewModel)SelectedTab).Messaging.Contact.RosterItem.Jid;
            }
            else if (SelectedTab is RoomViewModel)
            {
                ChatWidgetViewModel.ActiveConversation = (string)((RoomViewModel)SelectedTab).Room.RoomId;
            }
            else
            {
                // The chat tab, or no selection, leaves the widget with no active conversation.
                ChatWidgetViewModel.ActiveConversation = null;
            }
        }

        #endregion Tabs

        #region IScreen Implementation

        /// <summary>
        /// Does nothing, because the constructor already does all the setup.
        /// </summary>
        public void Activate()
        {
        }

        public void Deactivate()
        {
            foreach (ViewModel tab in _tabs)
            {
                if (tab is IScreen)
                {
                    ((IScreen)tab).Deactivate();
                }
            }
            // The widget is updated with an empty list before ChatWidgetViewModel is set to null.
            // Doing it afterwards would dereference null.
            _tabs.Clear();
            UpdateWidgetConversations();
            ChatWidgetViewModel = null;
            // Unsubscribing has to come before UserSession is cleared, since both lines read it.
            UserSession.Messages.CollectionChanged -= Messages_CollectionChanged;
            UserSession.Rooms.CollectionChanged -= Rooms_CollectionChanged;
            UserSession = null;
        }
        #endregion

        #region Private Methode

        private void Messages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled. Removals, replacements and resets of the message list
            // are ignored.
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }

            foreach (Matrix.Xmpp.Client.Message message in e.NewItems)
            {
                DirectMessageViewModel directMessageViewModel = null;

                // Bare JIDs are compared, without the resource. A message sent by this user goes
                // to the recipient's tab, a received one to the sender's tab, so every resource of
                // a peer shares one tab.
                if (message.From.Bare == UserSession.UserId.Bare)
                {
                    directMessageViewModel = FindDirectMessageTab(message.To);
                }
                else
                {
                    directMessageViewModel = FindDirectMessageTab(message.From);
                }

                if (directMessageViewModel != null)
                {
                    directMessageViewModel.Messaging.NewMessage(message);
                }
                else
                {
                    // With no open tab, a message with a body opens one. A Normal message carrying
                    // a room's user element (the server may add a body to it) is handled as an
                    // invitation, and any other bodiless message is dropped.
                    if (message.Body != null && (message.Type != Matrix.Xmpp.MessageType.Normal || message.Element<Matrix.Xmpp.Muc.User.X>() == null))
                    {
                        // The peer is chosen by the same rule as the tab lookup above, so the new
                        // tab matches later messages in the same direction.
                        Matrix.Jid peer = message.From.Bare == UserSession.UserId.Bare ? message.To : message.From;
                        Contact contact = FindContact(peer);
                        if (contact == null)
                        {
                            // The peer is not in the roster, so a contact is created for it.
                            contact = UserSession.CreateContactForRoomOccupant(peer);
                        }

                        // The tab is added before the message is passed to it, so the message is
                        // the tab's first entry.
                        DirectMessageViewModel viewModel = new DirectMessageViewModel(this, contact);
                        AddTab(viewModel);
                        viewModel.Messaging.NewMessage(message);
                    }
                    else if (message.Type == Matrix.Xmpp.MessageType.Normal)
                    {
                        // this is a chat room invitation (xep-0045)
                        ShowInvitation(message);
                    }
                }
            }

            // The alert is shown after every batch of additions, even when each message in it was
            // dropped.
            OperationViewModel.Instance.ShowAlertIndicator(ChatWidgetViewModel);
        }

        private void Rooms_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled. A Remove for a room without a tab gives null, which
            // RemoveTab ignores.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (Room room in e.NewItems)
                {
                    AddTab(new RoomViewModel(this, room));
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (Room room in e.OldItems)
                {
                    RemoveTab(FindRoomTab(room));
                }
            }
        }

        /// <summary>
        /// Matches on Roomname, whereas the Jid overload below matches on the bare RoomId.
        /// </summary>
        internal RoomViewModel FindRoomTab(Room room)
        {
            foreach (ViewModel viewModel in _tabs)
            {
                if (viewModel is RoomViewModel)
                {
                    RoomViewModel roomViewModel = (RoomViewModel)viewModel;

                    if (room.Roomname == roomViewModel.Room.Roomname)
                    {
                        return roomViewModel;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on the bare JID of the tab's roster item, so any resource of that contact finds
        /// the same tab.
        /// </summary>
        internal DirectMessageViewModel FindDirectMessageTab(Matrix.Jid jid)
        {
            foreach (ViewModel viewModel in _tabs)
            {
                if (viewModel is DirectMessageViewModel)
                {
                    DirectMessageViewModel directMessageViewModel = (DirectMessageViewModel)viewModel;

                    if (directMessageViewModel.Messaging.Contact.RosterItem.Jid.Bare == jid.Bare)
                    {
                        return directMessageViewModel;
                    }
                }
            }
            return null;
        }

        internal RoomViewModel FindRoomTab(Matrix.Jid jid)
        {
            foreach (ViewModel viewModel in _tabs)
            {
                if (viewModel is RoomViewModel)
                {
                    RoomViewModel roomViewModel = (RoomViewModel)viewModel;

                    if (roomViewModel.Room.RoomId.Bare == jid.Bare)
                    {
                        return roomViewModel;
                    }
                }
            }
            return null;
        }

        internal Contact FindContact(Matrix.Jid jid)
        {
            // A null JID finds no contact, and no contact is searched.
            if (jid == null)
            {
                return null;
            }

            foreach (Contact contact in UserSession.Contacts)
            {
                if (contact.RosterItem.Jid.Bare == jid.Bare)
                {
                    return contact;
                }
            }

            return null;
        }

        internal void StartDirectMessage(Contact contact)
        {
            // An open tab is reused, and in both cases it ends up selected.
            var tab = FindDirectMessageTab(contact.RosterItem.Jid);
            if (tab == null)
            {
                // ok not open, lets create a new one
                tab = new DirectMessageViewModel(this, contact);
                AddTab(tab);
            }
            SelectedTab = tab;
        }

        internal void CloseConversation(Contact contact)
        {
            // Nothing happens when no tab is open for the contact.
            DirectMessageViewModel dmVm = FindDirectMessageTab(contact.RosterItem.Jid);
            if (dmVm != null)
            {
                RemoveTab(dmVm);
            }
        }

        internal void StartRoomMessage(Room room)
        {
            // Only selects a room tab that is already open. Unlike JoinRoom, it never enters the
            // room.
            RoomViewModel roomViewModel = FindRoomTab(room);
            if (roomViewModel != null)
            {
                SelectedTab = roomViewModel;
            }
        }

        internal void JoinRoom(Matrix.Xmpp.Bookmarks.Conference conference)
        {
            RoomViewModel roomViewModel = FindRoomTab(conference.Jid);
            if (roomViewModel == null)
            {
                // not open yet, enter
                UserSession.EnterChatRoom(conference.Name, conference.Nickname, UserSession.UserId.User, conference.Password);
                // This second lookup finds a tab only if entering has already added the room to
                // UserSession.Rooms, whose handler creates the tab. Otherwise null is selected and
                // ActiveConversation becomes null.
                roomViewModel = FindRoomTab(conference.Jid);
            }
            SelectedTab = roomViewModel;
        }

        internal void CloseRoom(Matrix.Xmpp.Bookmarks.Conference conference)
        {
            RoomViewModel roomViewModel = FindRoomTab(conference.Jid);
            if (roomViewModel != null)
            {
                RemoveTab(roomViewModel);
            }
        }

        /// <summary>
        /// Declared async void, so Messages_CollectionChanged does not wait for it. The dialog
        /// appears only after the room info has loaded, which can be after the handler has
        /// returned.
        /// </summary>
        private async void ShowInvitation(Matrix.Xmpp.Client.Message message)
        {
            Matrix.Xmpp.Muc.User.X x = message.Element<Matrix.Xmpp.Muc.User.X>();
            if (x != null)
            {
                // Only acted on when the first child of the user element is an invite.
                if (x.FirstElement != null && x.FirstElement.Name.LocalName == "invite")
                {
                    IEnumerable<Matrix.Xmpp.Muc.User.Invite> ie = x.GetInvites();
                    if (ie != null)
                    {
                        // Only the first invite is used, and the password is taken from the
                        // enclosing element rather than from the invite.
                        Matrix.Xmpp.Muc.User.Invite invite = ie.First();

                        string password = x.Password;

                        // The message's sender is the room's address, so the room details are
                        // loaded from there.
                        Matrix.Xmpp.Disco.Item item = new Matrix.Xmpp.Disco.Item(message.From);
                        ChatRoomInfo roomInfo = await Room.LoadRoomInfo(UserSession.XmppClient, item);

                        string roomNickname = roomInfo.Nickname;
                        // When the room info has no nickname, the room name is used for both the
                        // dialog and the room entry.
                        if (string.IsNullOrEmpty(roomNickname))
                        {
                            roomNickname = roomInfo.Name;
                        }
                        var viewModel = new InvitationDialogViewModel(UserSession, (string)message.From, roomNickname, (string)invite.From, invite.Reason);
                        bool? ret = DialogManager.ShowDialog(viewModel, this);
                        // A dialog closed without a result (null) counts as declined, the same as
                        // false.
                        if (ret == null || ret == false)
                        {
                            return;
                        }

                        // otherwise enter room
                        RoomViewModel roomViewModel = FindRoomTab(message.From);
                        if (roomViewModel == null)
                        {
                            // not open yet, enter
                            UserSession.EnterChatRoom(message.From.User, roomNickname, UserSession.UserId.User, password);
                            roomViewModel = FindRoomTab(message.From);
                        }
                        SelectedTab = roomViewModel;
                    }
                }
            }
        }
        #endregion
    }
}
