/*
 * Declares a feature action that carries no data, exported with display and description keys and
 * the FollowFeature.png image.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions
{
    #region

    using System;
    using System.Runtime.Serialization;

    #endregion

    [DataContract(Name = "followAction")]
    [ExportFeatureAction(DisplayName = "FollowAction", Description = "FollowActionDescription", ImagePath = "FollowFeature.png")]
    internal class FollowAction : FeatureAction
    {
        public FollowAction()
        {
            // Instances built here carry the Follow type.
            Type = FeatureActionType.Follow;
        }
    }
}
