using System;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client.Symbols;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions
{
    /// <summary>
    /// An action that highlights the selected feature.
    /// </summary>
    [ExportFeatureAction(DisplayName = "HighlightAction", ImagePath = "GenericFlash16.png", Description = "HighlightActionDescription")]
    [DataContract(Name = "highlightAction")]
    internal class HighlightAction : FeatureAction
    {
        /// <summary>
        /// Creates a new instance of HighlightAction.
        /// </summary>
        public HighlightAction()
        {
            Type = FeatureActionType.Highlight;
            // By default the map pans to the highlighted feature rather than leaving the extent
            // unchanged.
            this.UpdateExtent = UpdateExtentType.Pan;
        }

        /// <summary>
        /// Gets or sets a value indicating how the map extent should update when the feature action is triggered.
        /// </summary>
        [DataMember(Name = "updateExtent")]
        public UpdateExtentType UpdateExtent { get; set; }
    }
}
