/*
 * Describes a saved window arrangement: one root docking content plus separate windows, each
 * storing its position and size as strings along with its own docking content.
 */
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    [DataContract]
    internal class DockingLayout
    {
        [DataMember(Name = "root")]
        public DockingContent Root { get; set; }

        [DataMember(Name = "windows")]
        public WindowInfo[] Windows { get; set; }
    }

    [DataContract]
    internal class WindowInfo
    {
        [DataMember(Name = "position")]
        public string Position { get; set; }

        [DataMember(Name = "size")]
        public string Size { get; set; }

        /// <summary>
        /// The C# name Layout differs from the serialized key "content".
        /// </summary>
        [DataMember(Name = "content")]
        public DockingContent Layout { get; set; }
    }
}
