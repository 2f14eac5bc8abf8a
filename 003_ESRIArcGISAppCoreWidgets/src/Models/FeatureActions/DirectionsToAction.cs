/*
 * Declares a feature action that carries no data, exported with display and description keys and
 * the directions.png image.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions
{
    #region

    using System;
    using System.Runtime.Serialization;

    #endregion

    [DataContract(Name = "directionsToAction")]
    [ExportFeatureAction(DisplayName = "DirectionsToAction", Description = "DirectionsToActionDescription", ImagePath = "directions.png")]
    internal class DirectionsToAction : FeatureAction
    {
        public DirectionsToAction()
        {
            // Instances built here carry the DirectionsTo type.
            Type = FeatureActionType.DirectionsTo;
        }
    }
}
