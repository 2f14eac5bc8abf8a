/*
 * Declares a feature action that carries no data, exported with display and description keys and
 * the PanTool16.png image.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions
{
    #region

    using System;
    using System.Runtime.Serialization;

    #endregion

    [DataContract(Name = "panToAction")]
    [ExportFeatureAction(DisplayName="PanToAction", Description="PanToActionDescription", ImagePath="PanTool16.png")]
    internal class PanToAction : FeatureAction
    {
        public PanToAction()
        {
            // Instances built here carry the PanTo type.
            Type = FeatureActionType.PanTo;
        }
    }
}
