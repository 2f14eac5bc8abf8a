namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Chat settings kept on this computer for one widget: the connection and the text style.
    /// </summary>
    internal class ChatLocalSettings
    {
        public ConnectionInfo ConnectionInfo { get; set; }
        public FontInfo FontInfo { get; set; }
    }
}
