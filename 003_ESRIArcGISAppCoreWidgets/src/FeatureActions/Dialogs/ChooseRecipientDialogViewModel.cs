/*
 * Builds the list of chat recipients for a dialog from the chat widget's conversations and
 * preselects one. Each conversation id is matched first against the session's rooms by bare JID,
 * then against its contacts, and an id that matches neither gets no entry. Send sets DialogResult
 * to true, and CanOk is true only while a recipient is selected.
 */
using System;
using System.Collections.ObjectModel;
using Matrix.Xmpp.Client;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Dialogs
{
    using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

    internal class ChooseRecipientDialogViewModel : DialogViewModel
    {
        private ChooseRecipientViewModel _selectedRecipient;

        public ChooseRecipientDialogViewModel(ChatWidgetViewModel chatWidget)
        {
            Recipients = new ObservableCollection<ChooseRecipientViewModel>();
            foreach (var conversation in chatWidget.Conversations)
            {
                // Rooms take precedence, so an id that matches both a room and a contact yields
                // only the room entry.
                bool added = AddRoom(chatWidget, conversation);
                if (!added)
                    added = AddDirectMessage(chatWidget, conversation);

                // When the active conversation's entry was just appended, it is the last item in the
                // list.
                if (added && conversation == chatWidget.ActiveConversation)
                    SelectedRecipient = Recipients[Recipients.Count - 1];
            }

            // With no active conversation the first entry is chosen. If the active conversation
            // matched nothing, nothing is selected and OK stays disabled.
            if ((chatWidget.ActiveConversation == null) && (Recipients.Count > 0))
                SelectedRecipient = Recipients[0];
        }

        #region Properties

        public ObservableCollection<ChooseRecipientViewModel> Recipients { get; private set; }

        public ChooseRecipientViewModel SelectedRecipient
        {
            get { return _selectedRecipient; }
            set { SetProperty(ref _selectedRecipient, value, "SelectedRecipient"); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Adds an entry for the first room whose bare RoomId equals jid; returning true stops the
        /// contact search in the constructor.
        /// </summary>
        bool AddRoom(ChatWidgetViewModel chatWidget, String jid)
        {
            foreach (var room in chatWidget.UserSession.Rooms)
            {
                if (room.RoomId.Bare == jid)
                {
                    Recipients.Add(new ChooseRecipientViewModel(null, room));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same matching against the contacts' roster JIDs; the new entry carries the
        /// contact and a null room.
        /// </summary>
        bool AddDirectMessage(ChatWidgetViewModel chatWidget, String jid)
        {
            foreach (var contact in chatWidget.UserSession.Contacts)
            {
                if (contact.RosterItem.Jid.Bare == jid)
                {
                    Recipients.Add(new ChooseRecipientViewModel(contact, null));
                    return true;
                }
            }
            return false;
        }

        public void Send()
        {
            DialogResult = true;
        }
        #endregion

        #region ViewModel Overrides

        public override bool CanOk
        {
            get
            {
                if (SelectedRecipient != null)
                    return true;
                return false;
            }
        }
        #endregion
    }
}
