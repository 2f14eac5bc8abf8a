/*
 * Holds a room's configuration form and an editable copy of its subject for a configuration
 * dialog.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom;
using Matrix.Xmpp.XData;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.Dialogs
{
    /// <summary>
    /// Edits a room's configuration form and its subject.
    /// </summary>
    internal class ConfigureChatRoomDialogViewModel : DialogViewModel
    {
        private string _subject;

        public ConfigureChatRoomDialogViewModel(Room room, Data data)
        {
            Data = data;
            // OriginalSubject keeps the subject as it was when the dialog opened, so an edited
            // Subject can be compared against it.
            OriginalSubject = room.Subject;
            Subject = room.Subject;
        }

        public Data Data { get; private set; }

        public string OriginalSubject { get; private set; }

        public string Subject
        {
            get { return _subject; }
            set { SetProperty(ref _subject, value); }
        }
    }
}
