using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    /// <summary>
    /// Defines the unit of a refresh interval
    /// </summary>
    public enum IntervalTimeUnit
    {
        /// <summary>
        /// No EnumMember values, so these serialize by member name.
        /// </summary>
        Seconds,
        Minutes
    }

    /// <summary>
    /// Defines the sort direction
    /// </summary>
    public enum SortOrder
    {
        [EnumMember(Value = "asc")]
        Ascending,
        [EnumMember(Value = "desc")]
        Descending
    }

    /// <summary>
    /// Defines the statistic to compute
    /// </summary>
    public enum Statistic
    {
        /// <summary>
        /// The numeric values do not follow declaration order, so any code that stores or casts the
        /// numbers depends on these exact assignments.
        /// </summary>
        [EnumMember(Value = "min")]
        Min = 1,
        [EnumMember(Value = "max")]
        Max = 2,
        /// <summary>
        /// Sum is 0, so it is the default value of a Statistic.
        /// </summary>
        [EnumMember(Value = "sum")]
        Sum = 0,
        [EnumMember(Value = "avg")]
        Average = 3,
        [EnumMember(Value = "stddev")]
        StdDev = 5,
        [EnumMember(Value = "count")]
        Count = 4
    }
}
