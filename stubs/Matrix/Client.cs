// Stand-in for the XMPP client library: the client, its stanzas and events. It has no network
// transport: opening a connection or sending reports the connection error through OnError.
using System;
using System.Linq;
using System.Net.Sockets;
using System.Xml.Linq;
using Matrix.Xmpp.Base;
using Matrix.Xmpp.Chatstates;

namespace Matrix.Xmpp.Client
{
    public class XmppClient
    {
        public XmppClient() { IqFilter = new IqFilter(this); }

        public string Username { get; set; }
        public string Password { get; set; }
        public string XmppDomain { get; set; }
        public int Port { get; set; } = 5222;
        public IqFilter IqFilter { get; }

        public event EventHandler<EventArgs> OnLogin;
        public event EventHandler<ExceptionEventArgs> OnError;
        public event EventHandler<PresenceEventArgs> OnPresence;
        public event EventHandler<MessageEventArgs> OnMessage;

        public void Open() => Fail(SocketError.NetworkUnreachable);

        public void Close() { }

        public void Send(XElement stanza) => Fail(SocketError.NotConnected);

        private void Fail(SocketError error) => OnError?.Invoke(this, new ExceptionEventArgs(new SocketException((int)error)));
    }

    public class IqFilter
    {
        private readonly XmppClient _client;

        internal IqFilter(XmppClient client) { _client = client; }

        // The callback runs when the reply arrives; with no connection none does.
        public void SendIq(IQ iq, EventHandler<IqEventArgs> callback) => _client.Send(iq);
    }

    public class PresenceEventArgs : EventArgs
    {
        public PresenceEventArgs(Presence presence) { Presence = presence; }
        public Presence Presence { get; }
    }

    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(Message message) { Message = message; }
        public Message Message { get; }
    }

    public class IqEventArgs : EventArgs
    {
        public IqEventArgs(IQ iq) { Iq = iq; }
        public IQ Iq { get; }
    }

    public class Message : Stanza
    {
        private static readonly XNamespace ChatstatesNs = "http://jabber.org/protocol/chatstates";

        public Message() : base("message") { }

        public MessageType Type { get => ToEnum((string)Attribute("type"), MessageType.normal); set => SetAttributeValue("type", ToText(value)); }
        public string Body { get => GetTag("body"); set => SetTag("body", value); }
        public string Subject { get => GetTag("subject"); set => SetTag("subject", value); }

        public Chatstate Chatstate
        {
            get
            {
                var state = Elements().FirstOrDefault(e => e.Name.Namespace == ChatstatesNs);
                return state == null ? Chatstate.None : ToEnum(state.Name.LocalName, Chatstate.None);
            }
            set
            {
                Elements().Where(e => e.Name.Namespace == ChatstatesNs).Remove();
                if (value != Chatstate.None)
                    Add(new XElement(ChatstatesNs + ToText(value)));
            }
        }

        public Matrix.Xmpp.Delay.Delay XDelay => Element<Matrix.Xmpp.Delay.Delay>();
        public Matrix.Xmpp.XHtmlIM.Html XHtml => Element<Matrix.Xmpp.XHtmlIM.Html>();
    }

    public class Presence : Stanza
    {
        public Presence() : base("presence") { }

        public PresenceType Type
        {
            get => ToEnum((string)Attribute("type"), PresenceType.available);
            set => SetAttributeValue("type", value == PresenceType.available ? null : ToText(value));
        }

        public Show Show { get => ToEnum(GetTag("show"), Show.NONE); set => SetTag("show", value == Show.NONE ? null : ToText(value)); }
        public Error Error => Element<Error>();
        public Matrix.Xmpp.Muc.User.X MucUser => Element<Matrix.Xmpp.Muc.User.X>();
    }

    public class IQ : Stanza
    {
        public IQ() : base("iq") { }

        public IqType Type { get => ToEnum((string)Attribute("type"), IqType.get); set => SetAttributeValue("type", ToText(value)); }

        public XElement Query
        {
            get => FirstElement;
            set
            {
                RemoveNodes();
                Add(value);
            }
        }
    }

    public class VcardIq : IQ
    {
        public VcardIq() { Query = new Matrix.Xmpp.Vcard.Vcard(); }
    }

    public class Error : Matrix.Xml.XmppXElement
    {
        public Error() : base("jabber:client", "error") { }
    }

    public class RosterManager
    {
        private readonly XmppClient _client;

        public RosterManager(XmppClient client) { _client = client; }

        public void Update(Jid jid, string name)
        {
            var query = new XElement(XName.Get("query", "jabber:iq:roster"), new Matrix.Xmpp.Roster.RosterItem { Jid = jid, Name = name });
            _client.Send(new IQ { Type = IqType.set, Query = query });
        }
    }
}
