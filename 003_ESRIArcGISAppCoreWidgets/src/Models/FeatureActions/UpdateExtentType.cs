using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions
{
    /// <summary>
    /// Update extent type enum.
    /// </summary>
    internal enum UpdateExtentType
    {
        /// <summary>
        /// None extent type.
        /// </summary>
        [EnumMember(Value = "none")]
        None,
        /// <summary>
        /// Pan extent type.
        /// </summary>
        [EnumMember(Value = "pan")]
        Pan,
        /// <summary>
        /// Zoom extent type.
        /// </summary>
        [EnumMember(Value = "zoom")]
        Zoom
    }
}
