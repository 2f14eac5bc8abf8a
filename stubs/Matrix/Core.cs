// Stand-in for the XMPP client library: JIDs, the XML element base and the protocol enums.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Matrix
{
    // The user and server parts are case-folded, as addresses are compared (RFC 7622); the
    // resource keeps its case.
    public class Jid
    {
        public Jid(string jid)
        {
            int slash = jid.IndexOf('/');
            string bare = (slash < 0 ? jid : jid.Substring(0, slash)).ToLowerInvariant();
            if (slash >= 0)
                Resource = jid.Substring(slash + 1);
            int at = bare.IndexOf('@');
            if (at >= 0)
                User = bare.Substring(0, at);
            Server = bare.Substring(at + 1);
        }

        public string User { get; }
        public string Server { get; }
        public string Resource { get; }
        public string Bare => User == null ? Server : User + "@" + Server;

        public override string ToString() => Resource == null ? Bare : Bare + "/" + Resource;
        public override bool Equals(object obj) => obj is Jid other && other.ToString() == ToString();
        public override int GetHashCode() => ToString().GetHashCode();
        public static explicit operator string(Jid jid) => jid?.ToString();
    }

    /// <summary>
    /// In this stub the class has no members, so OnError handlers never learn which socket, TLS,
    /// sign-in or stream failure occurred. The library's ExceptionEventArgs carries the exception.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
    }
}

namespace Matrix.Xml
{
    public class XmppXElement : XElement
    {
        public XmppXElement(string ns, string tagName) : base(XName.Get(tagName, ns)) { }

        public XElement FirstElement => Elements().FirstOrDefault();

        public XElement GetTagXElement(string ns, string tagName) => Element(XName.Get(tagName, ns));

        public T Element<T>() where T : XElement, new() => Elements<T>().FirstOrDefault();

        // Children parsed as plain elements are handed out as copies of the requested type.
        public IEnumerable<T> Elements<T>() where T : XElement, new()
        {
            foreach (var e in Elements(new T().Name))
            {
                if (e is T typed)
                    yield return typed;
                else
                {
                    var copy = new T();
                    copy.Add(e.Attributes(), e.Nodes());
                    yield return copy;
                }
            }
        }

        protected string GetTag(string tagName) => (string)Element(Name.Namespace + tagName);
        protected void SetTag(string tagName, string value) => SetElementValue(Name.Namespace + tagName, value);

        protected Jid GetJid(string attribute)
        {
            var value = (string)Attribute(attribute);
            return value == null ? null : new Jid(value);
        }

        protected void SetJid(string attribute, Jid value) => SetAttributeValue(attribute, value?.ToString());

        protected static T ToEnum<T>(string text, T absent) where T : struct => Enum.TryParse(text, true, out T value) ? value : absent;
        protected static string ToText(Enum value) => value.ToString().ToLowerInvariant();
    }
}

namespace Matrix.Xmpp
{
    public enum PresenceType
    {
        available, error, probe, subscribe, subscribed, unavailable, unsubscribe, unsubscribed,
        Probe = probe, Subscribe = subscribe, Subscribed = subscribed, Unavailable = unavailable,
        Unsubscribe = unsubscribe, Unsubscribed = unsubscribed
    }

    public enum Show { NONE, chat, away, xa, dnd, Chat = chat, Away = away, XA = xa, DND = dnd }

    public enum MessageType { normal, chat, groupchat, headline, error, Normal = normal }

    public enum IqType { get, set, result, error }
}

namespace Matrix.Xmpp.Base
{
    public abstract class Stanza : Matrix.Xml.XmppXElement
    {
        protected Stanza(string tagName) : base("jabber:client", tagName) { }

        public Jid To { get => GetJid("to"); set => SetJid("to", value); }
        public Jid From { get => GetJid("from"); set => SetJid("from", value); }
    }
}
