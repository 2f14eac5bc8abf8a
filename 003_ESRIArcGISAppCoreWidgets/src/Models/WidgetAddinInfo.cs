/*
 * Describes a widget add-in for data contract serialization. The constructor sets its type to
 * Widget, and both members store their values in the base class.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    using System.Runtime.Serialization;

    [DataContract]
    internal class WidgetAddinInfo : AddinInfo
    {
        public WidgetAddinInfo()
        {
            this.Type = CapabilityType.Widget;
        }
 
        [DataMember(Name = "runtime")]
        public RuntimeInfo RuntimeInfo
        {
            get { return this.BaseRuntimeInfo; }
            set { this.BaseRuntimeInfo = value; }
        }
        [DataMember(Name="configuration")]
        public WidgetConfigurationInfo ConfigurationInfo
        {
            // The as cast yields null when the base holds a configuration info that is not a
            // WidgetConfigurationInfo.
            get { return this.BaseConfigurationInfo as WidgetConfigurationInfo; }
            set { this.BaseConfigurationInfo = value; }
        }
    }
}
