namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Contact presence.
    /// </summary>
    public enum ContactPresence
    {
        /// <summary>
        /// User unavailable.
        /// </summary>
        Unavailable,

        /// <summary>
        /// User available.
        /// </summary>
        Available,

        /// <summary>
        /// away
        /// </summary>
        Away,

        /// <summary>
        /// extended away.
        /// </summary>
        ExtendedAway,

        /// <summary>
        /// Do not disturb
        /// </summary>
        DoNotDisturb,

        /// <summary>
        /// Not Authorized
        /// </summary>
        NotAuthorized
    }
}
