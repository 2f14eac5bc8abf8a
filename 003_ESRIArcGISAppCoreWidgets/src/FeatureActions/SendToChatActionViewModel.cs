/*
 * Sends one feature into the chat: it finds the first chat widget among the operation's widgets,
 * lets the user pick a recipient when more than one conversation is open, builds text from the
 * feature's popup title, and sends the layer URL, object id, text and the recipient tab's current
 * text colour either to a chat room or to a direct contact.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Dialogs;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.WebMap;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions {
    internal class SendToChatActionViewModel : FeatureActionViewModel {
        public SendToChatActionViewModel(SendToChatAction action)
            : base(action) {
        }

        /// <summary>
        /// Requires exactly one feature, a chat widget with at least one conversation and a map
        /// widget showing the data source; Execute repeats the first two checks but not the map
        /// lookup.
        /// </summary>
        public override bool CanExecute(DataSource dataSource, IList<Graphic> features) {
            if (features.Count != 1)
                return false;
            var chatWidget = FindChatWidget();
            if (chatWidget == null || chatWidget.Conversations.Length == 0)
                return false;
            var mapWidget = MapWidgetViewModel.Find(dataSource);
            if (mapWidget == null)
                return false;
            return true;
        }

        public override void Execute(DataSource dataSource, IList<Graphic> features) {
            if (features.Count != 1)
                return;
            var chatWidget = FindChatWidget();
            if (chatWidget == null || chatWidget.Conversations.Length == 0)
                return;

            var dialogViewModel = new ChooseRecipientDialogViewModel(chatWidget);
            // With a single conversation the dialog is not shown and the dialog view model's
            // SelectedRecipient is used as it stands.
            if (chatWidget.Conversations.Length > 1) {
                var result = DialogManager.ShowDialog(dialogViewModel, this);
                if (result != true)
                    return;
            }

            var chatMainViewModel = chatWidget.ActiveScreen as MainViewModel;
            var popupInfo = dataSource.GetOrMakePopupInfo();
            // Uses the popup title as the substitution template, or null when the data source
            // yields no popup info.
            var text = features[0].SubstituteValues(dataSource, popupInfo == null ? null : popupInfo.Title);
            // A recipient with a Room takes the room branch; otherwise it is treated as a contact,
            // whose Jid locates the direct message tab.
            if (dialogViewModel.SelectedRecipient.Room != null) {
                var room = dialogViewModel.SelectedRecipient.Room;
                var roomTab = chatMainViewModel.FindRoomTab(room);
                var currentTextColor = roomTab.Messaging.CurrentTextColor;
                dialogViewModel.SelectedRecipient.Room.SendFeature(dataSource.FeatureLayer.Url, (int)features[0].Attributes[dataSource.FeatureLayer.LayerInfo.ObjectIdField], text, currentTextColor);
                // Only the room branch calls StartRoomMessage after sending.
                chatMainViewModel.StartRoomMessage(room);
            } else {
                var contact = dialogViewModel.SelectedRecipient.Contact;
                var directMessageTab = chatMainViewModel.FindDirectMessageTab(contact.RosterItem.Jid);
                var currentTextColor = directMessageTab.Messaging.CurrentTextColor;
                chatWidget.UserSession.SendFeature(dialogViewModel.SelectedRecipient.Contact, dataSource.FeatureLayer.Url, (int)features[0].Attributes[dataSource.FeatureLayer.LayerInfo.ObjectIdField], text, currentTextColor);
            }
        }

        /// <summary>
        /// Returns the first ChatWidgetViewModel in widget order, or null when there is none.
        /// </summary>
        private ChatWidgetViewModel FindChatWidget() {
            foreach (var widget in OperationViewModel.Instance.Widgets) {
                if (widget is ChatWidgetViewModel)
                    return (ChatWidgetViewModel)widget;
            }
            return null;
        }
    }
}
