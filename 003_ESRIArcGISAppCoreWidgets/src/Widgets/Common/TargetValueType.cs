using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common
{
    /// <summary>
    /// Target value types.
    /// </summary>
    internal enum TargetValueType
    {
        /// <summary>
        /// Fised target.
        /// </summary>
        [EnumMember(Value = "fixed")]
        Fixed,

        /// <summary>
        /// Variable target.
        /// </summary>
        [EnumMember(Value = "variable")]
        Variable
    }
}
