/*
 * Declares a feature action that carries no data, exported with display and description keys and
 * the Select16.png image.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions
{
    #region

    using System;
    using System.Runtime.Serialization;

    #endregion

    [DataContract(Name = "selectAction")]
    [ExportFeatureAction(DisplayName = "SelectAction", Description = "SelectActionDescription", ImagePath = "Select16.png")]
    internal class SelectAction : FeatureAction
    {
        public SelectAction()
        {
            // Instances built here carry the Select type.
            Type = FeatureActionType.Select;
        }
    }
}
