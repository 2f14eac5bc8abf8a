/*
 * Tracks one chat-room occupant's presence by handling every presence stanza on the shared XMPP
 * client and keeping only those sent from this occupant's address. It exposes the stored presence
 * as a ContactPresence and the first error seen, raising change notifications for bindings. The
 * handler is attached in the constructor and stays attached until DetachFromEvents is called, so
 * the owner must call it once the occupant leaves.
 */
using System.Linq.Expressions;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using Matrix;
using Matrix.Xmpp;
using Matrix.Xmpp.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom
{
      internal class Occupant : Observable
      {
            private XmppClient _xmppClient;
            private Error _error;

            public Occupant(XmppClient xmppClient, Jid jid, Presence presence, bool self)
            {
                  Jid = jid;
                  Self = self;
                  _xmppClient = xmppClient;
                  xmppClient.OnPresence += OnPresence;
                  InternalPresence = presence;
            }

            public Jid Jid { get; private set; }

            internal Presence InternalPresence { get; set; }

            public bool Self { get; private set; }

            public Error Error
            {
                  get
                  {
                        return _error;
                  }

                  internal set
                  {
                        SetProperty(ref _error, value, "Error");
                  }
            }

            private void OnPresence(object sender, PresenceEventArgs e)
            {
                  // Stanzas whose sender does not equal this occupant's Jid are ignored.
                  if (!e.Presence.From.Equals(Jid))
                        return;

                  // Only the first error is kept; later errors never overwrite it.
                  if (e.Presence.Error != null && Error == null)
                  {
                        Error = e.Presence.Error;
                  }

                  // These types carry no status change. The stored presence is kept, except that
                  // unsubscribe clears it so Presence becomes Unavailable; a change notification
                  // is raised either way.
                  if (e.Presence.Type == PresenceType.error ||
                        e.Presence.Type == PresenceType.probe ||
                        e.Presence.Type == PresenceType.subscribe ||
                        e.Presence.Type == PresenceType.subscribed ||
                        e.Presence.Type == PresenceType.unsubscribe)
                  {
                        if (e.Presence.Type == PresenceType.unsubscribe)
                              InternalPresence = null;

                        NotifyPropertyChanged(() => Presence);
                        return;
                  }

                  // Any other type replaces the stored presence.
                  InternalPresence = e.Presence;
                  NotifyPropertyChanged(() => Presence);
            }

            public ContactPresence Presence
            {
                  get
                  {
                        if (InternalPresence == null)
                              return ContactPresence.Unavailable;

                        // chat and any unlisted show value, including none, both map to Available.
                        switch (InternalPresence.Show)
                        {
                              case Show.chat:
                                    return ContactPresence.Available;
                              case Show.away:
                                    return ContactPresence.Away;
                              case Show.xa:
                                    return ContactPresence.ExtendedAway;
                              case Show.dnd:
                                    return ContactPresence.DoNotDisturb;
                              default:
                                    return ContactPresence.Available;
                        }
                  }
            }

            public void DetachFromEvents()
            {
                  _xmppClient.OnPresence -= OnPresence;
            }
      }
}
