/*
 * Describes a feature action add-in for data contract serialization. The constructor sets its type
 * to FeatureAction, and the runtime and configuration members store their values in the base
 * class.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    using System.Runtime.Serialization;

    [DataContract]
    internal class FeatureActionAddinInfo : AddinInfo 
    {
        public FeatureActionAddinInfo()
        {
            this.Type = CapabilityType.FeatureAction;
        }

        [DataMember(Name = "runtime")]
        public FeatureActionRuntimeInfo RuntimeInfo
        {
            // The as cast yields null when the base holds a runtime info of another type.
            get { return this.BaseRuntimeInfo as FeatureActionRuntimeInfo; }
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
