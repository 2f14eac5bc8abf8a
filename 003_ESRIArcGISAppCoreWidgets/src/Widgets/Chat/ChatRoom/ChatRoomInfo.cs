namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom
{
    /// <summary>
    /// A room as its service describes it: its name (the user part of its JID) and the name it
    /// is shown under.
    /// </summary>
    internal class ChatRoomInfo
    {
        public string Name { get; set; }
        public string Nickname { get; set; }
    }
}
