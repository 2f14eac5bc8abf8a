/*
 * Checks two chat behaviours: an occupant's presence follows the show element of the presence it
 * was built with, and a text view model shows a message's XHTML-IM body in place of its plain
 * body. Received passes a sent message through its XML text, so the view model sees the message as
 * a receiving client would parse it.
 */
using System.Xml.Linq;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History;
using Matrix;
using Matrix.Xmpp.Client;
using Xunit;

namespace Dashboard.Tests
{
    public class ChatTests
    {
        // The message as the other side gets it: its XML text parsed into a new message.
        private static Message Received(Message sent)
        {
            // Serializing and parsing again turns the html element added as an XElement into
            // ordinary parsed nodes, which are then copied into a fresh Message.
            var parsed = XElement.Parse(sent.ToString());
            var received = new Message();
            received.Add(parsed.Attributes(), parsed.Nodes());
            return received;
        }

        private static Presence ReceivedPresence(string show)
        {
            var presence = new Presence();
            // The show text is placed in a show element in the jabber:client namespace, the form a
            // received stanza has; for example, dnd is expected to give DoNotDisturb below.
            presence.Add(XElement.Parse("<show xmlns='jabber:client'>" + show + "</show>"));
            return presence;
        }

        [Fact]
        public void RoomOccupantPresenceFollowsItsShow()
        {
            var client = new XmppClient();
            var jid = new Jid("room@conference.example.org/ann");

            Assert.Equal(ContactPresence.Away, new Occupant(client, jid, ReceivedPresence("away"), false).Presence);
            Assert.Equal(ContactPresence.DoNotDisturb, new Occupant(client, jid, ReceivedPresence("dnd"), false).Presence);
            // A presence with no show maps to Available, while a null presence maps to
            // Unavailable.
            Assert.Equal(ContactPresence.Available, new Occupant(client, jid, new Presence(), false).Presence);
            Assert.Equal(ContactPresence.Unavailable, new Occupant(client, jid, null, false).Presence);
        }

        [Fact]
        public void FormattedTextIsShownInPlaceOfThePlainBody()
        {
            var sent = new Message { Body = "Hi there" };
            sent.Add(XElement.Parse("<html xmlns='http://jabber.org/protocol/xhtml-im'><body xmlns='http://www.w3.org/1999/xhtml'><DIV>Hi <B>there</B></DIV></body></html>"));

            Assert.Contains("Hi <B>there</B></DIV>", new TextViewModel(Received(sent)).Message);
            // Without an html element, the plain Body text is shown unchanged.
            Assert.Equal("Hi there", new TextViewModel(new Message { Body = "Hi there" }).Message);
        }
    }
}
