/*
 * Tests the chat widget's Room against a small XMPP server on the loopback address. ChatServer
 * accepts one TCP connection and walks the client through the stream headers, SASL PLAIN and
 * resource binding. From then on it queues every top-level stanza the client sends in Received,
 * for tests to take with Next, while Send writes raw XML back to the client. Each test signs a
 * client in and builds a Room on it. It then checks the stanzas the room sends (join, leave,
 * invite, message, configuration request) and how the room updates its occupants, messages and
 * configuration from the server's stanzas.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom;
using Matrix;
using Matrix.Xmpp.Client;
using Xunit;

namespace Dashboard.Tests
{
    // An XMPP server on 127.0.0.1 for one client: it takes the password "pw" (SASL PLAIN, no TLS
    // offered), binds the resource, then records each stanza the client sends and sends what a test
    // gives it.
    internal sealed class ChatServer : IDisposable
    {
        /// <summary>
        /// Opens the server's side of the stream; it is sent twice, on first connect and again
        /// after SASL success, when the client restarts the stream.
        /// </summary>
        private const string Header = "<?xml version='1.0'?><stream:stream xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' from='localhost' id='s1' version='1.0'>";
        /// <summary>
        /// Port 0 is resolved when the listener starts; SignIn reads the actual port from
        /// LocalEndpoint.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Holds decoded text received but not yet consumed; only the server thread uses it.
        /// </summary>
        private readonly StringBuilder _pending = new StringBuilder();
        /// <summary>
        /// Set when the client connects, so Send works only once SignIn has made that connection.
        /// </summary>
        private NetworkStream _stream;

        public ChatServer()
        {
            _listener.Start();
            // Serving blocks on accept in the background until SignIn connects.
            Task.Run(() => Serve());
        }

        /// <summary>
        /// BlockingCollection lets the test thread wait for stanzas added by the server thread.
        /// </summary>
        public BlockingCollection<XElement> Received { get; } = new BlockingCollection<XElement>();

        public XmppClient SignIn()
        {
            // The client connects straight to the listener's loopback port, using the domain
            // 127.0.0.1.
            var client = new XmppClient { Username = "ann", Password = "pw", XmppDomain = "127.0.0.1", Port = ((IPEndPoint)_listener.LocalEndpoint).Port };
            var login = new TaskCompletionSource<bool>();
            client.OnLogin += (s, e) => login.TrySetResult(true);
            client.OnError += (s, e) => login.TrySetResult(false);
            // With no UI thread to raise them on, the client raises its events in order on its own thread.
            SynchronizationContext.SetSynchronizationContext(null);
            client.Open();
            // Waits up to 5 seconds; an error, a timeout or a failed login all fail the assertion.
            Assert.True(login.Task.Wait(5000) && login.Task.Result);
            return client;
        }

        public XElement Next()
        {
            // Fails the test if no stanza arrives within 5 seconds.
            Assert.True(Received.TryTake(out XElement stanza, 5000));
            return stanza;
        }

        public void Send(string xml)
        {
            var bytes = Encoding.UTF8.GetBytes(xml);
            _stream.Write(bytes, 0, bytes.Length);
        }

        private void Serve()
        {
            // Only one client is ever accepted, and the steps below must follow the order of the
            // client's login sequence.
            _stream = _listener.AcceptTcpClient().GetStream();
            ReadHeader();
            Send(Header + "<stream:features><mechanisms xmlns='urn:ietf:params:xml:ns:xmpp-sasl'><mechanism>PLAIN</mechanism></mechanisms></stream:features>");
            var auth = ReadStanza();
            // A PLAIN payload is base64 of an empty authorization identity, the user name and the
            // password, separated by NUL characters; any other payload gets a SASL failure.
            Send(auth.Value == Convert.ToBase64String(Encoding.UTF8.GetBytes("\0ann\0pw"))
                ? "<success xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>"
                : "<failure xmlns='urn:ietf:params:xml:ns:xmpp-sasl'><not-authorized/></failure>");
            ReadHeader();
            Send(Header + "<stream:features><bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/></stream:features>");
            var bind = ReadStanza();
            // The result echoes the client's iq id so the client can match it to its bind request.
            Send("<iq type='result' id='" + bind.Attribute("id").Value + "'><bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'><jid>ann@localhost/od</jid></bind></iq>");
            // Runs until the connection ends, when Read throws and the background task ends.
            while (true)
                Received.Add(ReadStanza());
        }

        private void ReadHeader()
        {
            // Reads until the end of the client's stream opening tag is buffered, then discards
            // the whole buffer.
            while (!_pending.ToString().Contains("streams'>"))
                Read();
            _pending.Clear();
        }

        // The client writes whole stanzas; a read that ends inside one waits for the rest.
        private XElement ReadStanza()
        {
            while (true)
            {
                string text = _pending.ToString();
                // Tries each prefix length from 1 up and returns the shortest one that parses:
                // with "<a/><b/>" buffered, i = 4 parses "<a/>" and leaves "<b/>" for the next
                // call. Shorter prefixes throw XmlException, and if none parse, more is read.
                for (int i = 1; i <= text.Length; i++)
                {
                    try
                    {
                        var stanza = XElement.Parse(text.Substring(0, i));
                        _pending.Remove(0, i);
                        return stanza;
                    }
                    catch (XmlException)
                    {
                    }
                }
                Read();
            }
        }

        private void Read()
        {
            var buffer = new byte[8192];
            int read = _stream.Read(buffer, 0, buffer.Length);
            // A read of 0 bytes means the client closed the connection; throwing ends Serve.
            if (read == 0)
                throw new SocketException((int)SocketError.ConnectionReset);
            _pending.Append(Encoding.UTF8.GetString(buffer, 0, read));
        }

        public void Dispose()
        {
            // Stopping the listener and closing the stream makes a blocked accept or read on the
            // server thread fail.
            _listener.Stop();
            _stream?.Dispose();
        }
    }

    public class ChatRoomTests
    {
        private static readonly XNamespace MucNs = "http://jabber.org/protocol/muc";
        private static readonly XNamespace MucUserNs = "http://jabber.org/protocol/muc#user";

        private static void WaitFor(Func<bool> condition)
        {
            // Polls up to 100 × 50 ms = 5 s, then asserts once more so a timeout fails with the
            // condition false.
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void EnteredRoomShowsItsOccupantsAndMessagesAndSendsToIt()
        {
            using (var server = new ChatServer())
            {
                var room = new Room(server.SignIn(), new Jid("ops@conference.localhost"), "Ops", "ann", null);
                room.Enter();

                // The first stanza after Enter is the join presence, sent to room/nick and
                // carrying the MUC x element.
                var join = server.Next();
                Assert.Equal("ops@conference.localhost/ann", (string)join.Attribute("to"));
                Assert.NotNull(join.Element(MucNs + "x"));

                // The client raises events in order, so once the message is counted, the three
                // presences before it have been handled. The presence from another room must be
                // ignored.
                server.Send("<presence from='ops@conference.localhost/bob'/><presence from='ops@conference.localhost/ann'/>"
                    + "<presence from='other@conference.localhost/cy'/><message type='groupchat' from='ops@conference.localhost/bob'><body>north gate</body></message>");
                WaitFor(() => room.Messages.Count == 1);
                // Occupants keep their arrival order, and the presence for the user's own nickname
                // is included.
                Assert.Equal(new[] { "bob", "ann" }, room.Occupants.Select(o => o.Jid.Resource));
                Assert.True(room.Occupants[1].Self);
                Assert.Equal("north gate", room.Messages[0].Body);

                // An unavailable presence removes that occupant, leaving only the user.
                server.Send("<presence type='unavailable' from='ops@conference.localhost/bob'/>");
                WaitFor(() => room.Occupants.Count == 1);

                // Both a plain and an HTML body are given; only the plain body is checked on the
                // wire.
                room.SendMessage("on my way", "<DIV>on my <B>way</B></DIV>");
                var sent = server.Next();
                Assert.Equal("groupchat", (string)sent.Attribute("type"));
                Assert.Equal("ops@conference.localhost", (string)sent.Attribute("to"));
                // The body's namespace is taken from the sent stanza, since it inherits the client
                // namespace.
                Assert.Equal("on my way", (string)sent.Element(sent.Name.Namespace + "body"));
            }
        }

        [Fact]
        public void LeftRoomIsToldAndNoLongerFollowed()
        {
            using (var server = new ChatServer())
            {
                var client = server.SignIn();
                var room = new Room(client, new Jid("ops@conference.localhost"), "Ops", "ann", null);
                room.Enter();
                // Discards the join presence so the next stanza is the leave.
                server.Next();

                room.Leave();
                var leave = server.Next();
                Assert.Equal("unavailable", (string)leave.Attribute("type"));
                Assert.Equal("ops@conference.localhost/ann", (string)leave.Attribute("to"));

                // The client raises its events in order, so the room would have had the message first.
                var received = new TaskCompletionSource<bool>();
                // Added after the room's handler, so by the time it fires, the room would already
                // have taken the message.
                client.OnMessage += (s, e) => received.TrySetResult(true);
                server.Send("<message type='groupchat' from='ops@conference.localhost/bob'><body>north gate</body></message>");
                Assert.True(received.Task.Wait(5000));
                Assert.Empty(room.Messages);
            }
        }

        [Fact]
        public void InvitationGoesThroughTheRoomToEachInvitee()
        {
            using (var server = new ChatServer())
            {
                var room = new Room(server.SignIn(), new Jid("ops@conference.localhost"), "Ops", "ann", null);

                // Invitations are sent without entering the room first.
                room.InviteUserToRoom(new[] { new Jid("bob@localhost"), new Jid("cy@localhost") }, "briefing");

                // One message to the room carries an invite for every invitee, all with the same
                // reason.
                var invitation = server.Next();
                Assert.Equal("ops@conference.localhost", (string)invitation.Attribute("to"));
                var invites = invitation.Element(MucUserNs + "x").Elements(MucUserNs + "invite").ToList();
                Assert.Equal(new[] { "bob@localhost", "cy@localhost" }, invites.Select(i => (string)i.Attribute("to")));
                Assert.All(invites, i => Assert.Equal("briefing", (string)i.Element(MucUserNs + "reason")));
            }
        }

        [Fact]
        public async Task RoomConfigurationIsOnlyGivenToItsOwner()
        {
            using (var server = new ChatServer())
            {
                var room = new Room(server.SignIn(), new Jid("ops@conference.localhost"), "Ops", "ann", null);

                // GetConfiguration sends an owner query; the server refuses it with an error iq
                // that carries the same id.
                var refused = room.GetConfiguration();
                var request = server.Next();
                server.Send("<iq type='error' from='ops@conference.localhost' id='" + (string)request.Attribute("id") + "'><error type='auth'><forbidden xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error></iq>");
                // WhenAny with a 5-second delay fails the test if the task never completes,
                // instead of hanging.
                Assert.Same(refused, await Task.WhenAny(refused, Task.Delay(5000)));
                // A refused request completes with null rather than faulting.
                Assert.Null(await refused);

                var given = room.GetConfiguration();
                request = server.Next();
                server.Send("<iq type='result' from='ops@conference.localhost' id='" + (string)request.Attribute("id") + "'><query xmlns='http://jabber.org/protocol/muc#owner'>"
                    + "<x xmlns='jabber:x:data' type='form'><field var='muc#roomconfig_roomname'><value>Ops</value></field></x></query></iq>");
                Assert.Same(given, await Task.WhenAny(given, Task.Delay(5000)));
                // The returned XML holds the data form, whose single value element is "Ops".
                Assert.Equal("Ops", (await given).Descendants().Single(e => e.Name.LocalName == "value").Value);
            }
        }
    }
}
