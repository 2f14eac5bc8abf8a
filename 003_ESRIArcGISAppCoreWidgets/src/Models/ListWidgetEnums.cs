/*
 * Choices for a list item's icon and description source, read and written by their EnumMember
 * names. For example, ListItemDescriptionType.SingleField is saved as "singleField".
 */
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    internal enum ListIconType
    {
        [EnumMember(Value = "none")]
        None,
        [EnumMember(Value = "symbol")]
        Symbol,
        [EnumMember(Value = "url")]
        Url
    }

    internal enum ListItemDescriptionType
    {
        [EnumMember(Value = "none")]
        None,
        [EnumMember(Value = "singleField")]
        SingleField,
        [EnumMember(Value = "custom")]
        Custom
    }
}
