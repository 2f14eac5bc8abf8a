/*
 * Joins a multi-user chat room by sending presence to the room JID with the nickname as resource.
 * While entered, the Room filters the shared client's presence and message events into occupant
 * and message lists. Outgoing chat, map extents, graphics, features, chat states and subjects are
 * all sent as groupchat to the bare room JID. Invitations, the owner configuration form and room
 * discovery info travel as plain messages or IQ exchanges, with TaskCompletionSource turning IQ
 * callbacks into tasks. Enter subscribes the handlers and Leave removes them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Xml.Linq;
using ESRI.ArcGIS.Client.Geometry;
using Matrix;
using Matrix.Xmpp;
using Matrix.Xmpp.Chatstates;
using Matrix.Xmpp.Client;
using Matrix.Xmpp.XData;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom
{
    /// <summary>
    /// A multi-user chat room entered under a nickname: its occupants, its messages (the server
    /// echoes the user's own), its subject and its configuration.
    /// </summary>
    internal class Room
    {
        /// <summary>
        /// These are the standard XMPP namespaces for multi-user chat joins, user extensions, owner
        /// configuration and service discovery info.
        /// </summary>
        private static readonly XNamespace MucNs = "http://jabber.org/protocol/muc";
        private static readonly XNamespace MucUserNs = "http://jabber.org/protocol/muc#user";
        private static readonly XNamespace MucOwnerNs = "http://jabber.org/protocol/muc#owner";
        private static readonly XNamespace DiscoInfoNs = "http://jabber.org/protocol/disco#info";

        /// <summary>
        /// The client is shared, so its events carry all traffic and each handler filters for this
        /// room.
        /// </summary>
        private readonly XmppClient _xmppClient;
        private readonly string _password;
        private readonly ObservableCollection<Occupant> _occupants = new ObservableCollection<Occupant>();
        private readonly ObservableCollection<Message> _messages = new ObservableCollection<Message>();

        public Room(XmppClient xmppClient, Jid roomId, string roomNickname, string nickname, string password)
        {
            _xmppClient = xmppClient;
            RoomId = roomId;
            RoomnNickname = roomNickname;
            Nickname = nickname;
            _password = password;
            Occupants = new ReadOnlyObservableCollection<Occupant>(_occupants);
            Messages = new ReadOnlyObservableCollection<Message>(_messages);
        }

        public Jid RoomId { get; private set; }

        public string Roomname
        {
            get { return RoomId.User; }
        }

        /// <summary>
        /// The name the room is shown under.
        /// </summary>
        public string RoomnNickname { get; private set; }

        /// <summary>
        /// The user's nickname in the room: the resource of the user's occupant JID.
        /// </summary>
        public string Nickname { get; private set; }

        public string Subject { get; private set; }

        public ReadOnlyObservableCollection<Occupant> Occupants { get; private set; }

        public ReadOnlyObservableCollection<Message> Messages { get; private set; }

        internal void Enter()
        {
            _xmppClient.OnPresence += OnPresence;
            _xmppClient.OnMessage += OnMessage;
            // The MUC x element marks the presence as a room join. A password child is added only
            // when a password was given.
            var x = new XElement(MucNs + "x");
            if (!string.IsNullOrEmpty(_password))
                x.Add(new XElement(MucNs + "password", _password));
            // The occupant JID is the bare room JID with the nickname as resource.
            var presence = new Presence { To = new Jid(RoomId.Bare + "/" + Nickname) };
            presence.Add(x);
            _xmppClient.Send(presence);
        }

        internal void Leave()
        {
            _xmppClient.Send(new Presence { To = new Jid(RoomId.Bare + "/" + Nickname), Type = PresenceType.unavailable });
            // Once the handlers are removed, later room traffic no longer touches Occupants or
            // Messages.
            _xmppClient.OnPresence -= OnPresence;
            _xmppClient.OnMessage -= OnMessage;
        }

        /// <summary>
        /// An occupant joins with its first available presence and leaves with unavailable; the
        /// occupant follows its own later presence changes.
        /// </summary>
        private void OnPresence(object sender, PresenceEventArgs e)
        {
            Jid from = e.Presence.From;
            // Only presences from this room that carry a resource, which is an occupant nickname,
            // are handled. Presence from the bare room JID is ignored.
            if (from.Bare != RoomId.Bare || string.IsNullOrEmpty(from.Resource))
                return;

            Occupant occupant = _occupants.FirstOrDefault(o => o.Jid.Equals(from));
            // Occupants are matched by full JID. Unavailable removes the occupant, and available
            // adds one not yet known. Other types and later changes of a known occupant leave the
            // list alone.
            if (e.Presence.Type == PresenceType.unavailable)
            {
                if (occupant != null)
                    _occupants.Remove(occupant);
            }
            else if (occupant == null && e.Presence.Type == PresenceType.available)
            {
                // The last argument is true for the user's own occupant, whose resource equals
                // Nickname.
                _occupants.Add(new Occupant(_xmppClient, from, e.Presence, from.Resource == Nickname));
            }
        }

        private void OnMessage(object sender, MessageEventArgs e)
        {
            // Sending never adds to _messages, so every entry, the user's own included, arrives
            // through here as groupchat from this room.
            if (e.Message.Type != MessageType.groupchat || e.Message.From.Bare != RoomId.Bare)
                return;
            // A subject-bearing message updates Subject and still goes into the list.
            if (e.Message.Subject != null)
                Subject = e.Message.Subject;
            _messages.Add(e.Message);
        }

        public void SendMessage(string plainText, string html)
        {
            Send(UserSession.TextMessage(plainText, html));
        }

        public void SendExtent(Envelope extent, Color color)
        {
            // Colors travel as WPF Color.ToString() text, the #AARRGGBB hex form.
            Send(UserSession.ExtentMessage(extent, color.ToString()));
        }

        public void SendGraphics(List<ChatGraphic> chatGraphics, Envelope extent, Color color)
        {
            Send(UserSession.GraphicsMessage(chatGraphics, extent, color.ToString()));
        }

        public void SendFeature(string url, int oid, string text, Color color)
        {
            Send(UserSession.FeatureMessage(url, oid, text, color.ToString()));
        }

        public void SendChatState(Chatstate chatstate)
        {
            // A chat state goes out as a message with no body.
            Send(new Message { Chatstate = chatstate });
        }

        public void UpdateSubject(string subject)
        {
            // Subject is not set here; it changes when the room echoes the subject message back
            // through OnMessage.
            Send(new Message { Subject = subject });
        }

        private void Send(Message message)
        {
            // Recipient and type are set last, so they override whatever the message builders put
            // there.
            message.To = RoomId;
            message.Type = MessageType.groupchat;
            _xmppClient.Send(message);
        }

        /// <summary>
        /// Invitations go through the room, which forwards them to each invitee.
        /// </summary>
        public void InviteUserToRoom(Jid[] invitees, string reason)
        {
            // Each invitee gets its own invite element with the same reason, all in one message;
            // two invitees give two invite children. The message is not typed groupchat.
            var x = new XElement(MucUserNs + "x", invitees.Select(jid => new XElement(MucUserNs + "invite", new XAttribute("to", jid.ToString()), new XElement(MucUserNs + "reason", reason))));
            var message = new Message { To = RoomId };
            message.Add(x);
            _xmppClient.Send(message);
        }

        /// <summary>
        /// The room's configuration form; null when the server refuses it (the user is not an
        /// owner).
        /// </summary>
        public Task<Data> GetConfiguration()
        {
            var configuration = new TaskCompletionSource<Data>();
            var iq = new IQ { To = RoomId, Type = IqType.get, Query = new XElement(MucOwnerNs + "query") };
            _xmppClient.IqFilter.SendIq(iq, (s, e) =>
            {
                // An error reply or a reply with no query gives null. The form is located by the
                // element name of a throwaway Data.
                var form = e.Iq.Type == IqType.result && e.Iq.Query != null ? e.Iq.Query.Element(new Data().Name) : null;
                Data data = null;
                if (form != null)
                {
                    data = new Data();
                    // The form's attributes and children are copied into a typed Data.
                    data.Add(form.Attributes(), form.Nodes());
                }
                configuration.TrySetResult(data);
            });
            return configuration.Task;
        }

        public void UpdateConfiguration(Data data)
        {
            // The returned form is marked as a submission and sent inside an owner query; no reply
            // is awaited.
            data.SetAttributeValue("type", "submit");
            _xmppClient.Send(new IQ { To = RoomId, Type = IqType.set, Query = new XElement(MucOwnerNs + "query", data) });
        }

        /// <summary>
        /// Asks the room for its identity; the identity's name is the room's nickname.
        /// </summary>
        public static Task<ChatRoomInfo> LoadRoomInfo(XmppClient xmppClient, Matrix.Xmpp.Disco.Item item)
        {
            var roomInfo = new TaskCompletionSource<ChatRoomInfo>();
            var iq = new IQ { To = item.Jid, Type = IqType.get, Query = new XElement(DiscoInfoNs + "query") };
            xmppClient.IqFilter.SendIq(iq, (s, e) =>
            {
                var identity = e.Iq.Query == null ? null : e.Iq.Query.Element(DiscoInfoNs + "identity");
                // Name is always the JID's local part. Nickname is null when the reply has no
                // query or no identity.
                roomInfo.TrySetResult(new ChatRoomInfo { Name = item.Jid.User, Nickname = identity == null ? null : (string)identity.Attribute("name") });
            });
            return roomInfo.Task;
        }
    }
}
