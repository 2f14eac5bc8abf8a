using System.Xml.Linq;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History;
using Matrix;
using Matrix.Xmpp;
using Matrix.Xmpp.Client;
using Xunit;

namespace Dashboard.Tests
{
    public class ChatTests
    {
        // The message as the other side gets it: its XML text parsed into a new message.
        private static Message Received(Message sent)
        {
            var parsed = XElement.Parse(sent.ToString());
            var received = new Message();
            received.Add(parsed.Attributes(), parsed.Nodes());
            return received;
        }

        [Fact]
        public void SharedExtentIsReadBackFromTheMessage()
        {
            var sent = new Message { Body = "extent" };
            sent.Add(new ExtentElement { XMin = -120.5, YMin = 30, XMax = -110, YMax = 40.25, WKID = 4326, Color = "#FF0000FF" });

            var extent = Received(sent).Element<ExtentElement>();

            Assert.Equal(-120.5, extent.XMin);
            Assert.Equal(30, extent.YMin);
            Assert.Equal(-110, extent.XMax);
            Assert.Equal(40.25, extent.YMax);
            Assert.Equal(4326, extent.WKID);
            Assert.Equal("#FF0000FF", extent.Color);
        }

        [Fact]
        public void SharedFeatureIsReadBackAndCarriesNoExtentOrGraphics()
        {
            var sent = new Message { Body = "feature" };
            sent.Add(new FeatureElement { Url = "http://127.0.0.1/layer/0?a=1&b=<2>", OID = 42, FeatureName = "Station \"North\"", Color = "#FF000000" });

            var received = Received(sent);
            var feature = received.Element<FeatureElement>();

            // The history shows an extent or graphics first when a message carries them.
            Assert.Null(received.Element<ExtentElement>());
            Assert.Null(received.Element<GraphicsElement>());
            Assert.Equal("http://127.0.0.1/layer/0?a=1&b=<2>", feature.Url);
            Assert.Equal(42, feature.OID);
            Assert.Equal("Station \"North\"", feature.FeatureName);
        }

        [Fact]
        public void RoomOccupantPresenceFollowsItsShow()
        {
            var client = new XmppClient();
            var jid = new Jid("room@conference.example.org/ann");

            Assert.Equal(ContactPresence.Away, new Occupant(client, jid, new Presence { Show = Show.away }, false).Presence);
            Assert.Equal(ContactPresence.DoNotDisturb, new Occupant(client, jid, new Presence { Show = Show.dnd }, false).Presence);
            Assert.Equal(ContactPresence.Available, new Occupant(client, jid, new Presence(), false).Presence);
            Assert.Equal(ContactPresence.Unavailable, new Occupant(client, jid, null, false).Presence);
        }

        [Fact]
        public void FormattedTextIsShownInPlaceOfThePlainBody()
        {
            var sent = new Message { Body = "Hi there" };
            sent.Add(XElement.Parse("<html xmlns='http://jabber.org/protocol/xhtml-im'><body xmlns='http://www.w3.org/1999/xhtml'><DIV>Hi <B>there</B></DIV></body></html>"));

            Assert.Contains("Hi <B>there</B></DIV>", new TextViewModel(Received(sent)).Message);
            Assert.Equal("Hi there", new TextViewModel(new Message { Body = "Hi there" }).Message);
        }
    }
}
