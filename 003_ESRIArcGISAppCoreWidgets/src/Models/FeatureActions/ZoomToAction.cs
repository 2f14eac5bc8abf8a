using System;
using System.Runtime.Serialization;
using System.Windows;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions
{
    /// <summary>
    /// An action that allows the user to zoom to the selected feature.
    /// </summary>
    [ExportFeatureAction(DisplayName = "ZoomToAction", ImagePath = "ZoomGeneric32.png",  Description = "ZoomToActionDescription")]
    [DataContract(Name = "zoomToAction")]
    internal class ZoomToAction : FeatureAction
    {
        /// <summary>
        /// Creates a new instance of ZoomToAction.
        /// </summary>
        public ZoomToAction()
        {
            // Holds no settings of its own beyond its type; the zoom is done by whatever runs
            // feature actions.
            Type = FeatureActionType.ZoomTo;
        }
    }
}
