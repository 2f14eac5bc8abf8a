/*
 * Describes a map tool add-in for data contract serialization. The constructor sets its type to
 * MapTool, and the runtime and configuration members store their values in the base class.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    using System.Runtime.Serialization;

    [DataContract]
    internal class MapToolAddinInfo : AddinInfo 
    {
        public MapToolAddinInfo()
        {
            this.Type = CapabilityType.MapTool;
        }

        [DataMember(Name = "runtime")]
        public MapToolRuntimeInfo RuntimeInfo
        {
            // The as cast yields null when the base holds a runtime info that is not a
            // MapToolRuntimeInfo.
            get { return this.BaseRuntimeInfo as MapToolRuntimeInfo; }
            set { this.BaseRuntimeInfo = value; }
        }
        [DataMember(Name = "configuration")]
        public ConfigurationInfo ConfigurationInfo
        {
            get { return this.BaseConfigurationInfo; }
            set { this.BaseConfigurationInfo = value; }
        }
    }
}
