/*
 * Represents one roster entry or room occupant and derives its displayed presence and avatar from
 * the XMPP presence stanzas the client receives. Each instance subscribes to the client's
 * OnPresence, keeps only stanzas from its own bare JID, and holds the latest stanza per sender in
 * Presences. The Presence property condenses that list into a single ContactPresence. DisplayName
 * comes from the roster item, and Rename pushes a new nickname to the server roster before
 * updating the local copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Media;
using System.Xml.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using Matrix.Xml;
using Matrix.Xmpp;
using Matrix.Xmpp.Client;
using Matrix.Xmpp.Roster;
using Presence = Matrix.Xmpp.Client.Presence;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal class Contact : Observable
    {
        private RosterItem _rosterItem;
        private ObservableCollection<Presence> _presences;
        private ReadOnlyObservableCollection<Presence> _presencesRO;
        private XmppClient _xmppClient;
        private Error _error;
        private AvatarManager _avatarManager;
        private ImageSource _avatar;

        public Contact(XmppClient xmppClient, RosterItem rosterItem, AvatarManager avatarManager, bool roomOccupant = false)
        {
            _xmppClient = xmppClient;
            _avatarManager = avatarManager;
            _rosterItem = rosterItem;

            _presences = new ObservableCollection<Presence>();
            _presencesRO = new ReadOnlyObservableCollection<Presence>(_presences);

            // Every presence the client receives reaches this handler; OnPresence filters by bare
            // JID.
            xmppClient.OnPresence += OnPresence;
            // Shows a cached avatar at once; OnPresence may replace it after fetching.
            _avatar = _avatarManager.FindCached(_rosterItem.Jid);

            RoomOccupant = roomOccupant;
            FindDisplayName();            
        }

        public string DisplayName { get; private set; }

        public Matrix.Xmpp.Roster.RosterItem RosterItem
        {
            get { return _rosterItem; }
            internal set { SetProperty(ref _rosterItem, value, () => RosterItem); }
        }

        public ReadOnlyObservableCollection<Presence> Presences
        {
            get { return _presencesRO; }
        }

        public ImageSource Avatar
        {
            get { return _avatar; }
        }

        public bool RoomOccupant { get; private set; }
        
        public Error Error
        {
            get { return _error; }
            internal set { SetProperty(ref _error, value, () => Error); }
        }

        private async void OnPresence(object sender, PresenceEventArgs e)
        {
            if (e.Presence.From.Bare == _rosterItem.Jid.Bare)
            {
                // Only the first error received is kept; later ones do not overwrite it.
                if (e.Presence.Error != null && Error == null)
                    Error = e.Presence.Error;

                // Subscription-related stanzas are not stored; an Unsubscribed one drops all
                // stored presences, which makes Presence fall back to NotAuthorized or Unavailable
                // according to the roster subscription.
                if (e.Presence.Type == PresenceType.Probe || e.Presence.Type == PresenceType.Subscribe || e.Presence.Type == PresenceType.Subscribed || e.Presence.Type == PresenceType.Unsubscribe || e.Presence.Type == PresenceType.Unsubscribed)
                {
                    if (e.Presence.Type == PresenceType.Unsubscribed)
                        _presences.Clear();

                    NotifyPropertyChanged(() => BestPresenceShow);
                    NotifyPropertyChanged(() => PresenceType);
                    NotifyPropertyChanged(() => Presence);
                    return;
                }

                Presence previousPresence = null;
                
                foreach (Presence presence in Presences)
                {
                    // A stored presence matches when it came from the same full JID, or when it
                    // has no resource and its bare JID equals the sender's, so a resource-specific
                    // update replaces a bare one.
                    if (e.Presence.From.Equals(presence.From) || (string.IsNullOrEmpty(presence.From.Resource) && e.Presence.From.Bare.Equals((string)presence.From)))
                    {
                        previousPresence = presence;
                        break;
                    }
                }

                if (previousPresence == null)
                    _presences.Add(e.Presence);
                else
                {
                    _presences.Remove(previousPresence);

                    // An Unavailable update removes the earlier presence from that sender without
                    // storing a replacement.
                    if (e.Presence.Type != PresenceType.Unavailable)
                        _presences.Add(e.Presence);
                }

                NotifyPropertyChanged(() => BestPresenceShow);
                NotifyPropertyChanged(() => PresenceType);
                NotifyPropertyChanged(() => Presence);

                // The avatar is refreshed only while the contact is reachable; the
                // vcard-temp:x:update element carries the photo hash, and without that element a
                // null hash is passed to the avatar manager.
                if (Presence != ContactPresence.Unavailable && Presence != ContactPresence.NotAuthorized)
                {
                    string hash = null;
                    var x = e.Presence.GetTagXElement("vcard-temp:x:update", "x");
                    if (x != null)
                        hash = x.Value;

                    var image = await _avatarManager.Find(_xmppClient, _rosterItem.Jid, hash);
                    _avatar = image;
                    NotifyPropertyChanged(() => Avatar);
                }
            }
        }

        public ContactPresence Presence
        {
            get
            {
                // With nothing stored, a contact whose subscription is not Both is shown as
                // NotAuthorized, otherwise Unavailable.
                if (_presences.Count == 0)
                {
                    if (RosterItem.Subscription != Subscription.Both)
                        return ContactPresence.NotAuthorized;
                    else
                       return ContactPresence.Unavailable;
                }

                if (PresenceType == PresenceType.Unavailable)
                    return ContactPresence.Unavailable;
                
                // The most available show wins; for example stored shows Away and DND give Away,
                // and when no presence has one of the four shows the default case yields
                // Available.
                switch (BestPresenceShow)
                {
                    case Show.Chat:
                        return ContactPresence.Available;
                    case Show.Away:
                        return ContactPresence.Away;
                    case Show.XA:
                        return ContactPresence.ExtendedAway;
                    case Show.DND:
                        return ContactPresence.DoNotDisturb;
                    default:
                        return ContactPresence.Available;
                }
            }
        }

        private PresenceType PresenceType
        {
            get
            {
                if (Presences.Count == 0)
                    return PresenceType.Unavailable;

                // Uses whichever stanza sits first in the list, not the most recent or the most
                // available one.
                return Presences[0].Type;
            }
        }

        private Show BestPresenceShow
        {
            get
            {
                // Checks in fixed priority Chat, Away, XA, DND, scanning the whole list for each
                // before moving on, and returns NONE when no presence has any of these.
                foreach (Presence presence in Presences)
                {
                    if (presence.Show == Show.Chat)
                        return Show.Chat;
                }

                foreach (Presence presence in Presences)
                {
                    if (presence.Show == Show.Away)
                        return Show.Away;
                }

                foreach (Presence presence in Presences)
                {
                    if (presence.Show == Show.XA)
                        return Show.XA;
                }

                foreach (Presence presence in Presences)
                {
                    if (presence.Show == Show.DND)
                        return Show.DND;
                }

                return Show.NONE;
            }
        }

        private void FindDisplayName()
        {
            // Falls back from the roster name to ToTitleCase of the JID's user part, then to the
            // bare JID, taking the first value that is not null or empty.
            DisplayName = _rosterItem.Name;

            if (string.IsNullOrEmpty(DisplayName))
                DisplayName = _rosterItem.Jid.User.ToTitleCase();

            if (string.IsNullOrEmpty(DisplayName))
                DisplayName = _rosterItem.Jid.Bare;
        }

        internal void Rename(string nickname)
        {
            // The server roster is updated before the local item, then DisplayName is recomputed
            // and announced; no notification is raised for RosterItem, whose object is changed in
            // place.
            var roster = new RosterManager(_xmppClient);
            roster.Update(_rosterItem.Jid, nickname);
            _rosterItem.Name = nickname;

            FindDisplayName();
            NotifyPropertyChanged(() => DisplayName);
        }
    }
}
