/*
 * Declares a feature action that carries no data, exported with display and description keys and
 * the ShowPopup16.png image.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions
{
    #region

    using System;
    using System.Runtime.Serialization;

    #endregion

    [DataContract(Name = "showPopupAction")]
    [ExportFeatureAction(DisplayName = "ShowPopupAction", Description = "ShowPopupActionDescription", ImagePath = "ShowPopup16.png")]
    internal class ShowPopupAction : FeatureAction
    {
        public ShowPopupAction()
        {
            // Instances built here carry the ShowPopup type.
            Type = FeatureActionType.ShowPopup;
        }
    }
}
