using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions
{
    /// <summary>
    /// Feature action type.
    /// </summary>
    internal enum FeatureActionType
    {
        /// <summary>
        /// Custom action
        /// </summary>
        [EnumMember(Value = "customAction")]
        Custom,
        /// <summary>
        /// Directions from action
        /// </summary>
        [EnumMember(Value = "directionsFromAction")]
        DirectionsFrom,
        /// <summary>
        /// Directions to action
        /// </summary>
        [EnumMember(Value = "directionsToAction")]
        DirectionsTo,
        /// <summary>
        /// Follow action
        /// </summary>
        [EnumMember(Value = "followAction")]
        Follow,
        /// <summary>
        /// Highlight action
        /// </summary>
        [EnumMember(Value = "highlightAction")]
        Highlight,
        /// <summary>
        /// Pan to action
        /// </summary>
        [EnumMember(Value = "panToAction")]
        PanTo,
        /// <summary>
        /// Select action
        /// </summary>
        [EnumMember(Value = "selectAction")]
        Select,
        /// <summary>
        /// Send to chat action
        /// </summary>
        [EnumMember(Value = "sendToChatAction")]
        SendToChat,
        /// <summary>
        /// Show popup action
        /// </summary>
        [EnumMember(Value = "showPopupAction")]
        ShowPopup,
        /// <summary>
        /// Zoom to action
        /// </summary>
        [EnumMember(Value = "zoomToAction")]
        ZoomTo,
        /// <summary>
        /// Addin Action
        /// </summary>
        [EnumMember(Value = "addinAction")]
        AddinAction

    }
}
