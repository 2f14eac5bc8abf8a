/*
 * View model for one contact in the chat tab's contact list. It listens to the contact's property
 * changes and its presence collection. A presence change refreshes the displayed status and sort
 * rank and tells the chat tab its Contacts changed. A non-null contact error removes the contact
 * from the user session. User actions go through the main view model: a direct message is opened
 * there, and removal and renaming run only after a confirming dialog.
 */
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using Matrix.Xml;
using Matrix.Xmpp.Client;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using System.Collections.Specialized;
using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal class ContactViewModel : ViewModel
    {
        private Contact _contact;
        private MainViewModel _mainViewModel;
        private ChatTabViewModel _chatTabViewModel;

        public ContactViewModel(MainViewModel mainViewModel, ChatTabViewModel chatTabViewModel, Contact contact)
        {
            _mainViewModel = mainViewModel;
            _chatTabViewModel = chatTabViewModel;
            _contact = contact;
            // Both handlers are attached to the contact passed in here. The Contact setter
            // replaces the field without moving them.
            _contact.PropertyChanged += Contact_PropertyChanged;
            ((INotifyCollectionChanged)_contact.Presences).CollectionChanged += Presences_CollectionChanged;

            // Every contact gets the same localized group name.
            GroupName = StringResources.Contacts;
        }

        void Contact_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to Error are handled. Other contact properties are ignored here.
            if (e.PropertyNameIs(() => this._contact.Error))
            {
                if (this._contact.Error != null)
                {
                    // The error element's "code" attribute may be absent, hence the null check
                    // before reading its value.
                    var errorCode = this._contact.Error.Attribute("code");

                    if (errorCode != null && errorCode.Value == "404")
                    {
                        DialogManager.ShowMessageBox(string.Format(StringResources.ServerNotFoundErrorFormat, _contact.RosterItem.Jid.Bare), StringResources.Error);
                    }

                    // Any non-null error removes the contact, not only a 404; the 404 case just
                    // shows a message first. A cleared (null) error does nothing.
                    _mainViewModel.UserSession.RemoveContact(Contact);
                }
            }
        }

        void Presences_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(() => this.PresenceText);
            NotifyPropertyChanged(() => this.SortPriority);
            // The chat tab's Contacts is reported as changed so that anything bound to it reads it
            // again after this contact's presence changes.
            _chatTabViewModel.NotifyPropertyChanged(() => _chatTabViewModel.Contacts);
        }

        public Contact Contact
        {
            get
            {
                return _contact;
            }
            set
            {
                SetProperty(ref _contact, value, "Contact");
            }
        }
        
        public string GroupName { get; private set; }

        public string PresenceText
        {
            get
            {
                // Unknown presence values fall through to the default case and show as Available.
                switch (Contact.Presence)
                {
                    case ContactPresence.NotAuthorized:
                        return StringResources.NotAuthorized;

                    case ContactPresence.Unavailable:
                        return StringResources.Offline;

                    case ContactPresence.Available:
                        return StringResources.Available;

                    case ContactPresence.Away:
                        return StringResources.Away;
                        
                    case ContactPresence.ExtendedAway:
                        return StringResources.ExtendedAway;
                        
                    case ContactPresence.DoNotDisturb:
                        return StringResources.DoNotDisturb;

                    default:
                        return StringResources.Available;
                }
            }
        }

        public int SortPriority
        {
            get
            {
                // Ranks run from 0 for Available to 5 for NotAuthorized. For example, an Away
                // contact gets 1 and an offline contact gets 4. Unknown values rank with Available
                // at 0.
                switch (Contact.Presence)
                {
                    case ContactPresence.NotAuthorized:
                        return 5;

                    case ContactPresence.Unavailable:
                        return 4;

                    case ContactPresence.Available:
                        return 0;

                    case ContactPresence.Away:
                        return 1;
                        
                    case ContactPresence.ExtendedAway:
                        return 2;

                    case ContactPresence.DoNotDisturb:
                        return 3;

                    default:
                        return 0;
                }
            }
        }

        public void StartDirectMessage()
        {
            _mainViewModel.StartDirectMessage(Contact);
        }

        public void RemoveContact()
        {
            string message = string.Format(StringResources.RemoveContactFormat, Contact.DisplayName, Contact.RosterItem.Jid.Bare);

            // No and Cancel both abort the removal; only Yes continues.
            var result = DialogManager.ShowMessageBox(message, StringResources.RemoveContact, MessageBoxButton.YesNoCancel);

            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            _mainViewModel.UserSession.RemoveContact(Contact);
        }

        public void RenameContact()
        {
            var dialogVM = new NicknameDialogViewModel(Contact);

            var result = DialogManager.ShowDialog(dialogVM,this);

            // A null dialog result is treated like false, so only an explicit true renames the
            // contact.
            if (!(result ?? false))
            {
                return;
            }

            Contact.Rename(dialogVM.Nickname);
        }
    }
}
