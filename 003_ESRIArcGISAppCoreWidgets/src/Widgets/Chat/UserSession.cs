using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Xml.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom;
using ESRI.ArcGIS.Client.Geometry;
using Matrix;
using Matrix.Xmpp;
using Matrix.Xmpp.Bookmarks;
using Matrix.Xmpp.Chatstates;
using Matrix.Xmpp.Client;
using Matrix.Xmpp.Roster;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// One signed-in chat account: its roster contacts, the direct messages sent and received,
    /// the rooms entered and the bookmarked rooms. Rooms live on the conference service of the
    /// account's server.
    /// </summary>
    internal class UserSession
    {
        private static readonly XNamespace RosterNs = "jabber:iq:roster";
        private static readonly XNamespace PrivateNs = "jabber:iq:private";
        private static readonly XNamespace BookmarksNs = "storage:bookmarks";
        private static readonly XNamespace MucOwnerNs = "http://jabber.org/protocol/muc#owner";
        private static readonly XNamespace XHtmlImNs = "http://jabber.org/protocol/xhtml-im";
        private static readonly XNamespace XHtmlNs = "http://www.w3.org/1999/xhtml";

        private readonly AvatarManager _avatarManager = new AvatarManager();
        private readonly HashSet<string> _subscriptionRequests = new HashSet<string>();

        public UserSession()
        {
            XmppClient = new XmppClient();
            Contacts = new ObservableCollection<Contact>();
            Messages = new ObservableCollection<Message>();
            Rooms = new ObservableCollection<Room>();
            FavoriteRooms = new ObservableCollection<Conference>();
        }

        public XmppClient XmppClient { get; private set; }

        public Jid UserId { get; private set; }

        public ObservableCollection<Contact> Contacts { get; private set; }

        /// <summary>
        /// Direct messages: those received and those this account sent (From is the account).
        /// Room messages go to their room.
        /// </summary>
        public ObservableCollection<Message> Messages { get; private set; }

        public ObservableCollection<Room> Rooms { get; private set; }

        public ObservableCollection<Conference> FavoriteRooms { get; private set; }

        private string ConferenceServer
        {
            get { return "conference." + UserId.Server; }
        }

        #region Sign in

        /// <summary>
        /// True once the server accepts the account; false when the connection or the login
        /// fails. Only then are the roster, presence and bookmarks requested.
        /// </summary>
        public async Task<bool> SignIn(ConnectionInfo connectionInfo, SecureString password)
        {
            UserId = new Jid(connectionInfo.Username + "@" + connectionInfo.Server);
            XmppClient.Username = connectionInfo.Username;
            XmppClient.Password = new NetworkCredential(string.Empty, password).Password;
            XmppClient.XmppDomain = connectionInfo.Server;
            XmppClient.Port = connectionInfo.Port;

            var signIn = new TaskCompletionSource<bool>();
            EventHandler<EventArgs> onLogin = (s, e) => signIn.TrySetResult(true);
            EventHandler<Matrix.ExceptionEventArgs> onError = (s, e) => signIn.TrySetResult(false);
            XmppClient.OnLogin += onLogin;
            XmppClient.OnError += onError;
            XmppClient.Open();
            bool signedIn = await signIn.Task;
            XmppClient.OnLogin -= onLogin;
            XmppClient.OnError -= onError;

            if (signedIn)
            {
                XmppClient.OnMessage += XmppClient_OnMessage;
                XmppClient.OnPresence += XmppClient_OnPresence;
                LoadRoster();
                XmppClient.Send(new Presence());
                LoadFavoriteRooms();
            }
            return signedIn;
        }

        public void SignOut()
        {
            foreach (Room room in Rooms)
                room.Leave();
            XmppClient.OnMessage -= XmppClient_OnMessage;
            XmppClient.OnPresence -= XmppClient_OnPresence;
            XmppClient.Close();
            _avatarManager.Save();
        }

        private void XmppClient_OnMessage(object sender, MessageEventArgs e)
        {
            if (e.Message.Type != MessageType.groupchat)
                Messages.Add(e.Message);
        }

        #endregion Sign in

        #region Contacts

        private void LoadRoster()
        {
            var iq = new IQ { Type = IqType.get, Query = new XElement(RosterNs + "query") };
            XmppClient.IqFilter.SendIq(iq, (s, e) =>
            {
                foreach (XElement element in e.Iq.Query.Elements(RosterNs + "item"))
                {
                    var rosterItem = new RosterItem();
                    rosterItem.Add(element.Attributes(), element.Nodes());
                    Contacts.Add(new Contact(XmppClient, rosterItem, _avatarManager));
                }
            });
        }

        /// <summary>
        /// A roster contact's ask to see our presence is approved; anyone else's waits until it is
        /// added as a contact.
        /// </summary>
        private void XmppClient_OnPresence(object sender, PresenceEventArgs e)
        {
            if (e.Presence.Type != PresenceType.subscribe)
                return;
            if (Contacts.Any(c => c.RosterItem.Jid.Bare == e.Presence.From.Bare))
                XmppClient.Send(new Presence { To = e.Presence.From, Type = PresenceType.subscribed });
            else
                _subscriptionRequests.Add(e.Presence.From.Bare);
        }

        /// <summary>
        /// Adds the JID to the roster under the nickname and asks to see its presence.
        /// </summary>
        public void AddContact(Jid jid, string nickname)
        {
            new RosterManager(XmppClient).Update(jid, nickname);
            XmppClient.Send(new Presence { To = jid, Type = PresenceType.subscribe });
            if (_subscriptionRequests.Remove(jid.Bare))
                XmppClient.Send(new Presence { To = jid, Type = PresenceType.subscribed });
            Contacts.Add(new Contact(XmppClient, new RosterItem { Jid = jid, Name = nickname }, _avatarManager));
        }

        public void RemoveContact(Contact contact)
        {
            var item = new RosterItem { Jid = contact.RosterItem.Jid };
            item.SetAttributeValue("subscription", "remove");
            XmppClient.Send(new IQ { Type = IqType.set, Query = new XElement(RosterNs + "query", item) });
            Contacts.Remove(contact);
        }

        /// <summary>
        /// A contact outside the roster, for a direct message with a room occupant (its JID is the
        /// room JID with the occupant's nickname as resource).
        /// </summary>
        public Contact CreateContactForRoomOccupant(Jid jid)
        {
            return new Contact(XmppClient, new RosterItem { Jid = jid }, _avatarManager, true);
        }

        #endregion Contacts

        #region Direct messages

        public void SendMessage(Contact contact, string plainText, string html)
        {
            SendDirect(contact, TextMessage(plainText, html));
        }

        public void SendExtent(Contact contact, Envelope extent, Color color)
        {
            SendDirect(contact, ExtentMessage(extent, color.ToString()));
        }

        public void SendGraphics(Contact contact, List<ChatGraphic> chatGraphics, Envelope extent, Color color)
        {
            SendDirect(contact, GraphicsMessage(chatGraphics, extent, color.ToString()));
        }

        public void SendFeature(Contact contact, string url, int oid, string text, Color color)
        {
            SendDirect(contact, FeatureMessage(url, oid, text, color.ToString()));
        }

        public void SendChatState(Contact contact, Chatstate chatstate)
        {
            XmppClient.Send(new Message { To = contact.RosterItem.Jid, Type = MessageType.chat, Chatstate = chatstate });
        }

        /// <summary>
        /// The server does not echo direct messages, so a sent one is added to Messages as well.
        /// </summary>
        private void SendDirect(Contact contact, Message message)
        {
            message.To = contact.RosterItem.Jid;
            message.Type = MessageType.chat;
            XmppClient.Send(message);
            message.From = UserId;
            Messages.Add(message);
        }

        /// <summary>
        /// The plain text is the body; the formatted text goes in an XHTML-IM body.
        /// </summary>
        internal static Message TextMessage(string plainText, string html)
        {
            var message = new Message { Body = plainText };
            message.Add(new XElement(XHtmlImNs + "html", new XElement(XHtmlNs + "body", XElement.Parse(html))));
            return message;
        }

        /// <summary>
        /// The body of a shared extent is its JSON, for clients that do not read the element.
        /// </summary>
        internal static Message ExtentMessage(Envelope extent, string color)
        {
            var message = new Message { Body = extent.ToJson() };
            message.Add(new ExtentElement
            {
                XMin = extent.XMin,
                YMin = extent.YMin,
                XMax = extent.XMax,
                YMax = extent.YMax,
                WKID = extent.SpatialReference.WKID,
                Color = color
            });
            return message;
        }

        internal static Message GraphicsMessage(List<ChatGraphic> chatGraphics, Envelope extent, string color)
        {
            var message = new Message { Body = chatGraphics.Count == 1 ? StringResources.SentGraphic : string.Format(StringResources.SentGraphicsFormat, chatGraphics.Count) };
            message.Add(new GraphicsElement { ChatGraphics = WebUtil.SaveObject(chatGraphics), Extent = WebUtil.SaveObject(extent), Color = color });
            return message;
        }

        internal static Message FeatureMessage(string url, int oid, string text, string color)
        {
            var message = new Message { Body = string.Format(StringResources.FeatureMessageFormat, StringResources.SentAFeature, text) };
            message.Add(new FeatureElement { Url = url, OID = oid, FeatureName = text, Color = color });
            return message;
        }

        #endregion Direct messages

        #region Rooms

        /// <summary>
        /// The room's presence is sent before it is added to Rooms, whose new tab asks for the
        /// owner's form: a room this entry makes exists only once the server has the presence.
        /// </summary>
        public void EnterChatRoom(string roomName, string roomNickname, string nickname, string password)
        {
            var room = new Room(XmppClient, new Jid(roomName + "@" + ConferenceServer), roomNickname, nickname, password);
            room.Enter();
            Rooms.Add(room);
        }

        /// <summary>
        /// Leaving takes the room out of Rooms, which closes its tab.
        /// </summary>
        public void LeaveChatRoom(Room room)
        {
            room.Leave();
            Rooms.Remove(room);
        }

        /// <summary>
        /// Bookmarks are kept in the account's private storage; rooms marked to join
        /// automatically are entered as they load.
        /// </summary>
        private void LoadFavoriteRooms()
        {
            var iq = new IQ { Type = IqType.get, Query = new XElement(PrivateNs + "query", new XElement(BookmarksNs + "storage")) };
            XmppClient.IqFilter.SendIq(iq, (s, e) =>
            {
                var storage = e.Iq.Query == null ? null : e.Iq.Query.Element(BookmarksNs + "storage");
                if (storage == null)
                    return;
                foreach (XElement element in storage.Elements(BookmarksNs + "conference"))
                {
                    var conference = new Conference();
                    conference.Add(element.Attributes(), element.Nodes());
                    FavoriteRooms.Add(conference);
                    if (conference.AutoJoin)
                        EnterChatRoom(conference.Name, conference.Nickname, UserId.User, conference.Password);
                }
            });
        }

        public void UpdateFavoriteRooms()
        {
            var storage = new XElement(BookmarksNs + "storage", FavoriteRooms.Select(c => new XElement(c)));
            XmppClient.Send(new IQ { Type = IqType.set, Query = new XElement(PrivateNs + "query", storage) });
        }

        public void RemoveFavoriteRoom(Conference conference)
        {
            FavoriteRooms.Remove(conference);
            UpdateFavoriteRooms();
        }

        /// <summary>
        /// Asks the room's service to destroy the room; true when the server confirms.
        /// </summary>
        public Task<bool> DeleteRoom(Conference conference)
        {
            var deleted = new TaskCompletionSource<bool>();
            var iq = new IQ { To = conference.Jid, Type = IqType.set, Query = new XElement(MucOwnerNs + "query", new XElement(MucOwnerNs + "destroy")) };
            XmppClient.IqFilter.SendIq(iq, (s, e) => deleted.TrySetResult(e.Iq.Type == IqType.result));
            return deleted.Task;
        }

        #endregion Rooms
    }
}
