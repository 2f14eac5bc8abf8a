using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    /// <summary>
    /// DistanceUnits enum.
    /// </summary>
    internal enum DistanceUnits
    {
        /// <summary>
        /// Miles value.
        /// </summary>
        [EnumMember(Value = "esriMiles")]
        Miles,

        /// <summary>
        /// Kilometers value.
        /// </summary>
        [EnumMember(Value = "esriKilometers")]
        Kilometers = 1
    }
}
