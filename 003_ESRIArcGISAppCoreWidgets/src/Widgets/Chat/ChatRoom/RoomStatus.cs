namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom
{
    /// <summary>
    /// Room status.
    /// </summary>
    public enum RoomStatus
    {
        /// <summary>
        /// Normal.
        /// </summary>
        Normal,

        /// <summary>
        /// Error.
        /// </summary>
        Error,

        /// <summary>
        /// Banned.
        /// </summary>
        Banned,

        /// <summary>
        /// Kicked.
        /// </summary>
        Kicked,

        /// <summary>
        /// Conflict while joining.
        /// </summary>
        NicknameConflict,

        /// <summary>
        /// Room is private and password is required to join.
        /// </summary>
        PasswordRequired,

        /// <summary>
        /// Validating password.
        /// </summary>
        ValidatingPassword,

        /// <summary>
        /// Validating nickname.
        /// </summary>
        ValidatingNickname
    }
}
