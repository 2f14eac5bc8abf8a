namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Where and as whom the chat signs in; kept in the widget's local settings.
    /// </summary>
    internal class ConnectionInfo
    {
        public string Server { get; set; }
        public string Username { get; set; }
        public int Port { get; set; }
        public bool BOSH { get; set; }
        public bool RememberMe { get; set; }
    }
}
