// Stand-in for the XMPP client library: the client, its stanzas and events. Open connects to
// XmppDomain:Port and speaks the XMPP client protocol (RFC 6120/6121): the stream, STARTTLS when the
// server offers it, SASL PLAIN, resource binding; then stanzas go out through Send and come in as
// OnMessage/OnPresence and IQ replies. A socket, TLS, authentication or stream failure reaches OnError.
// Events are raised on the synchronization context Open was called on (the UI thread), if any.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Matrix.Xmpp.Base;
using Matrix.Xmpp.Chatstates;

namespace Matrix.Xmpp.Client
{
    public class XmppClient
    {
        private static readonly XNamespace StreamNs = "http://etherx.jabber.org/streams";
        private static readonly XNamespace TlsNs = "urn:ietf:params:xml:ns:xmpp-tls";
        private static readonly XNamespace SaslNs = "urn:ietf:params:xml:ns:xmpp-sasl";
        private static readonly XNamespace BindNs = "urn:ietf:params:xml:ns:xmpp-bind";
        private static readonly XNamespace SessionNs = "urn:ietf:params:xml:ns:xmpp-session";
        private static readonly XNamespace RosterNs = "jabber:iq:roster";
        private static readonly XNamespace StanzasNs = "urn:ietf:params:xml:ns:xmpp-stanzas";

        private readonly object _writeLock = new object();
        private readonly Dictionary<string, EventHandler<IqEventArgs>> _iqCallbacks = new Dictionary<string, EventHandler<IqEventArgs>>();
        private SynchronizationContext _context;
        private TcpClient _tcpClient;
        private Stream _stream;
        private bool _loggedIn;
        private bool _closing;
        private int _nextId;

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

        public void Open()
        {
            _context = SynchronizationContext.Current;
            _closing = false;
            new Thread(Run) { IsBackground = true, Name = "XMPP " + XmppDomain }.Start();
        }

        public void Close()
        {
            _closing = true;
            _loggedIn = false;
            try
            {
                Write("</stream:stream>");
            }
            catch (Exception)
            {
                // The connection is dropped below either way.
            }
            _tcpClient?.Close();
        }

        public void Send(XElement stanza)
        {
            if (!_loggedIn)
            {
                Fail();
                return;
            }
            if (stanza is IQ && stanza.Attribute("id") == null)
                stanza.SetAttributeValue("id", NextId());
            try
            {
                Write(stanza.ToString(SaveOptions.DisableFormatting));
            }
            catch (Exception)
            {
                Fail();
            }
        }

        internal void SendIq(IQ iq, EventHandler<IqEventArgs> callback)
        {
            string id = NextId();
            iq.SetAttributeValue("id", id);
            lock (_iqCallbacks)
                _iqCallbacks[id] = callback;
            Send(iq);
        }

        private string NextId() => "od" + Interlocked.Increment(ref _nextId);

        private void Run()
        {
            try
            {
                _tcpClient = new TcpClient();
                // In this stub the client connects straight to XmppDomain on Port. The library can
                // first look up the server's host through DNS SRV records.
                _tcpClient.Connect(XmppDomain, Port);
                _stream = _tcpClient.GetStream();
                XmlReader reader = Negotiate();
                _loggedIn = true;
                Raise(() => OnLogin?.Invoke(this, EventArgs.Empty));
                XElement element;
                while ((element = ReadElement(reader)) != null)
                    Dispatch(element);
                if (!_closing)
                    throw new IOException("The server closed the XMPP stream.");
            }
            catch (Exception)
            {
                _loggedIn = false;
                if (!_closing)
                    Fail();
            }
        }

        /// <summary>
        /// Opens the stream and restarts it after STARTTLS and after SASL; ends with the resource
        /// bound and the reader on the stream of stanzas.
        /// </summary>
        private XmlReader Negotiate()
        {
            bool secured = false, authenticated = false;
            while (true)
            {
                XmlReader reader = OpenStream();
                XElement features = ReadElement(reader);
                if (features == null || features.Name != StreamNs + "features")
                    throw StreamError(features);

                if (!secured && features.Element(TlsNs + "starttls") != null)
                {
                    Write(new XElement(TlsNs + "starttls").ToString(SaveOptions.DisableFormatting));
                    XElement answer = ReadElement(reader);
                    if (answer == null || answer.Name != TlsNs + "proceed")
                        throw new AuthenticationException("The server refused STARTTLS.");
                    var ssl = new SslStream(_stream, false);
                    ssl.AuthenticateAsClient(XmppDomain);
                    _stream = ssl;
                    secured = true;
                }
                else if (!authenticated)
                {
                    var mechanisms = features.Element(SaslNs + "mechanisms");
                    // This stub signs in only with SASL PLAIN and gives up when the server does
                    // not offer it. The library also signs in with other SASL mechanisms, such as
                    // SCRAM-SHA-1.
                    if (mechanisms == null || !mechanisms.Elements(SaslNs + "mechanism").Any(m => m.Value == "PLAIN"))
                        throw new InvalidCredentialException("The server offers no PLAIN sign-in.");
                    string plain = Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + Username + "\0" + Password));
                    Write(new XElement(SaslNs + "auth", new XAttribute("mechanism", "PLAIN"), plain).ToString(SaveOptions.DisableFormatting));
                    XElement answer = ReadElement(reader);
                    if (answer == null || answer.Name != SaslNs + "success")
                        throw new InvalidCredentialException("Sign-in failed: " + (answer?.Elements().FirstOrDefault()?.Name.LocalName ?? "no answer"));
                    authenticated = true;
                }
                else
                {
                    Request(reader, new XElement(BindNs + "bind"));
                    var session = features.Element(SessionNs + "session");
                    if (session != null && session.Element(SessionNs + "optional") == null)
                        Request(reader, new XElement(SessionNs + "session"));
                    return reader;
                }
            }
        }

        // An IQ set during negotiation, answered before anything else is read.
        private void Request(XmlReader reader, XElement query)
        {
            var iq = new IQ { Type = IqType.set, Query = query };
            string id = NextId();
            iq.SetAttributeValue("id", id);
            Write(iq.ToString(SaveOptions.DisableFormatting));
            XElement answer;
            while ((answer = ReadElement(reader)) != null && (string)answer.Attribute("id") != id)
            {
            }
            if (answer == null || (string)answer.Attribute("type") != "result")
                throw new IOException("The server refused " + query.Name.LocalName + ".");
        }

        private XmlReader OpenStream()
        {
            Write("<?xml version='1.0'?><stream:stream to='" + XmppDomain + "' version='1.0' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams'>");
            var reader = XmlReader.Create(_stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit });
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                    return reader;
            }
            throw new IOException("The server sent no XMPP stream.");
        }

        private void Write(string xml)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            lock (_writeLock)
            {
                _stream.Write(bytes, 0, bytes.Length);
                _stream.Flush();
            }
        }

        /// <summary>
        /// The next top-level element of the stream, or null at its end. Each element is built as
        /// it is read, without reading past its end tag: after STARTTLS and SASL the server waits
        /// for the client before it sends more.
        /// </summary>
        private static XElement ReadElement(XmlReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                    return BuildElement(reader);
                if (reader.NodeType == XmlNodeType.EndElement)
                    return null;
            }
            return null;
        }

        private static XElement BuildElement(XmlReader reader)
        {
            var element = new XElement(XName.Get(reader.LocalName, reader.NamespaceURI));
            bool empty = reader.IsEmptyElement;
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    if (reader.NamespaceURI != XNamespace.Xmlns.NamespaceName)
                        element.SetAttributeValue(XName.Get(reader.LocalName, reader.NamespaceURI), reader.Value);
                }
                while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (empty)
                return element;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        element.Add(BuildElement(reader));
                        break;
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                    case XmlNodeType.Whitespace:
                    case XmlNodeType.SignificantWhitespace:
                        element.Add(new XText(reader.Value));
                        break;
                    case XmlNodeType.EndElement:
                        return element;
                }
            }
            throw new EndOfStreamException();
        }

        private void Dispatch(XElement element)
        {
            if (element.Name == StreamNs + "error")
                throw StreamError(element);
            if (element.Name.Namespace != "jabber:client")
                return;
            switch (element.Name.LocalName)
            {
                case "message":
                    var message = Typed(new Message(), element);
                    Raise(() => OnMessage?.Invoke(this, new MessageEventArgs(message)));
                    break;
                case "presence":
                    var presence = Typed(new Presence(), element);
                    Raise(() => OnPresence?.Invoke(this, new PresenceEventArgs(presence)));
                    break;
                case "iq":
                    ReceiveIq(Typed(new IQ(), element));
                    break;
            }
        }

        /// <summary>
        /// A reply goes to the callback its request was sent with. A roster push is acknowledged;
        /// any other request gets service-unavailable, as a client must answer every request.
        /// </summary>
        private void ReceiveIq(IQ iq)
        {
            string id = (string)iq.Attribute("id");
            if (iq.Type == IqType.result || iq.Type == IqType.error)
            {
                EventHandler<IqEventArgs> callback;
                lock (_iqCallbacks)
                {
                    if (id == null || !_iqCallbacks.TryGetValue(id, out callback))
                        return;
                    _iqCallbacks.Remove(id);
                }
                if (iq.Query != null && iq.Query.Name == new Matrix.Xmpp.Vcard.Vcard().Name)
                    iq.Query = Typed(new Matrix.Xmpp.Vcard.Vcard(), iq.Query);
                Raise(() => callback(this, new IqEventArgs(iq)));
                return;
            }
            var reply = new IQ { To = iq.From, Type = IqType.result };
            reply.SetAttributeValue("id", id);
            bool rosterPush = iq.Type == IqType.set && iq.Query != null && iq.Query.Name == RosterNs + "query";
            if (!rosterPush)
            {
                reply.Type = IqType.error;
                reply.Add(new XElement(reply.Name.Namespace + "error", new XAttribute("type", "cancel"), new XElement(StanzasNs + "service-unavailable")));
            }
            Send(reply);
        }

        private static T Typed<T>(T typed, XElement element) where T : XElement
        {
            typed.Add(element.Attributes(), element.Nodes());
            return typed;
        }

        private static Exception StreamError(XElement element)
        {
            var condition = element?.Elements().FirstOrDefault();
            return new IOException("XMPP stream error: " + (condition == null ? "no stream features" : condition.Name.LocalName));
        }

        private void Raise(Action action)
        {
            if (_context != null)
                _context.Post(_ => action(), null);
            else
                action();
        }

        private void Fail() => Raise(() => OnError?.Invoke(this, new ExceptionEventArgs()));
    }

    public class IqFilter
    {
        private readonly XmppClient _client;

        internal IqFilter(XmppClient client) { _client = client; }

        // The callback runs when the reply with the request's id arrives.
        public void SendIq(IQ iq, EventHandler<IqEventArgs> callback) => _client.SendIq(iq, callback);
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

        public Show Show => ToEnum(GetTag("show"), Show.NONE);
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
