/*
 * Declares a feature action that carries no data, exported with display and description keys and
 * the Chat16.png image.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions
{
    #region

    using System;
    using System.Runtime.Serialization;

    #endregion

    [DataContract(Name = "sendToChatAction")]
    [ExportFeatureAction(DisplayName = "SendToChatAction", Description = "SendToChatActionDescription", ImagePath = "Chat16.png")]
    internal class SendToChatAction : FeatureAction
    {
        public SendToChatAction()
        {
            // Instances built here carry the SendToChat type.
            Type = FeatureActionType.SendToChat;
        }
    }
}
