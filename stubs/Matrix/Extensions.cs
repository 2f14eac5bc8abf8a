// Stand-in for the XMPP client library: protocol extension elements (roster, MUC, bookmarks,
// vCard, data forms, chat states, delay, XHTML-IM, disco).
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Matrix.Xml;

namespace Matrix.Xmpp.Roster
{
    public enum Subscription { none, to, from, both, remove, Both = both }

    public class RosterItem : XmppXElement
    {
        public RosterItem() : base("jabber:iq:roster", "item") { }

        public Jid Jid { get => GetJid("jid"); set => SetJid("jid", value); }
        public string Name { get => (string)Attribute("name"); set => SetAttributeValue("name", value); }
        public Subscription Subscription => ToEnum((string)Attribute("subscription"), Subscription.none);
    }
}

namespace Matrix.Xmpp.Muc.User
{
    public class X : XmppXElement
    {
        public X() : base("http://jabber.org/protocol/muc#user", "x") { }

        public Item Item => Element<Item>();
        public string Password => GetTag("password");
        public IEnumerable<Invite> GetInvites() => Elements<Invite>();
    }

    public class Item : XmppXElement
    {
        public Item() : base("http://jabber.org/protocol/muc#user", "item") { }

        public Jid Jid => GetJid("jid");
    }

    public class Invite : XmppXElement
    {
        public Invite() : base("http://jabber.org/protocol/muc#user", "invite") { }

        public Jid From => GetJid("from");
        public string Reason => GetTag("reason");
    }
}

namespace Matrix.Xmpp.Disco
{
    public class Item : XmppXElement
    {
        public Item(Jid jid) : base("http://jabber.org/protocol/disco#items", "item") { Jid = jid; }

        public Jid Jid { get => GetJid("jid"); set => SetJid("jid", value); }
    }
}

namespace Matrix.Xmpp.Bookmarks
{
    public class Conference : XmppXElement
    {
        public Conference() : base("storage:bookmarks", "conference") { }

        public Jid Jid { get => GetJid("jid"); set => SetJid("jid", value); }
        public string Name { get => (string)Attribute("name"); set => SetAttributeValue("name", value); }
        public string Nickname { get => GetTag("nick"); set => SetTag("nick", value); }
        public string Password { get => GetTag("password"); set => SetTag("password", value); }
        public bool AutoJoin { get => (bool?)Attribute("autojoin") ?? false; set => SetAttributeValue("autojoin", value); }
    }
}

namespace Matrix.Xmpp.Vcard
{
    public class Vcard : XmppXElement
    {
        public Vcard() : base("vcard-temp", "vCard") { }

        public Photo Photo => Element<Photo>();
    }

    public class Photo : XmppXElement
    {
        public Photo() : base("vcard-temp", "PHOTO") { }

        public byte[] Binval
        {
            get
            {
                var text = GetTag("BINVAL");
                return text == null ? null : Convert.FromBase64String(text);
            }
        }
    }
}

namespace Matrix.Xmpp.XData
{
    /// <summary>
    /// In this stub the class has no members, so a form's type and fields can't be read through it.
    /// The library's Data exposes them.
    /// </summary>
    public class Data : XmppXElement
    {
        public Data() : base("jabber:x:data", "x") { }
    }
}

namespace Matrix.Xmpp.Chatstates
{
    public enum Chatstate { None, Active, Composing, Paused, Inactive }
}

namespace Matrix.Xmpp.Delay
{
    public class Delay : XmppXElement
    {
        public Delay() : base("urn:xmpp:delay", "delay") { }

        public DateTime Stamp => ((DateTime)Attribute("stamp")).ToLocalTime();
    }
}

namespace Matrix.Xmpp.XHtmlIM
{
    public class Html : XmppXElement
    {
        public Html() : base("http://jabber.org/protocol/xhtml-im", "html") { }

        public Body Body => Element<Body>();
    }

    public class Body : XmppXElement
    {
        public Body() : base("http://www.w3.org/1999/xhtml", "body") { }

        public string InnerXHtml => string.Concat(Nodes());
    }
}
