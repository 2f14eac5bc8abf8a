/*
 * Gauge value label styles, saved and read by their EnumMember names, such as "percentage".
 */
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    internal enum GaugeValueLabelStyle
    {
        [EnumMember(Value = "none")]
        None,
        [EnumMember(Value = "percentage")]
        Percentage,
        [EnumMember(Value = "value")]
        Value
    }
}
