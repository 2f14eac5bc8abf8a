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

    [DataContract(Name = "directionsFromAction")]
    [ExportFeatureAction(DisplayName = "DirectionsFromAction", Description = "DirectionsFromActionDescription", ImagePath = "directions.png")]
    internal class DirectionsFromAction : FeatureAction
    {
        public DirectionsFromAction()
        {
            // Instances built here carry the DirectionsFrom type.
            Type = FeatureActionType.DirectionsFrom;
        }
    }
}
