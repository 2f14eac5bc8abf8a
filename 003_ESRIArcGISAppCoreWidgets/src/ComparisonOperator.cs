/*
 * Enumerates comparison operators, each tagged with an EnumMember value that is its operator
 * symbol, such as "<=" for LessThanEqual.
 */
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    /// <summary>
    /// Defines the comparison operators
    /// </summary>
    public enum ComparisonOperator
    {
        [EnumMember(Value = "=")]
        Equal,
        /// <summary>
        /// Inequality is written as "&lt;&gt;", not "!=".
        /// </summary>
        [EnumMember(Value = "<>")]
        NotEqual,
        [EnumMember(Value = "<")]
        LessThan,
        [EnumMember(Value = "<=")]
        LessThanEqual,
        [EnumMember(Value = ">")]
        GreaterThan,
        [EnumMember(Value = ">=")]
        GreaterThanEqual
    }
}
