using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    [DataContract]
    [KnownType(typeof(WidgetDockingContent))]
    internal abstract class DockingContent
    {
        [DataMember(Name = "type")]
        public DockingContentType Type { get; protected set; }
    }

    [DataContract(Name = "widget")]
    internal class WidgetDockingContent : DockingContent
    {
        public WidgetDockingContent()
        {
            Type = DockingContentType.Widget;
        }

        [DataMember(Name = "widgetId")]
        public string WidgetId { get; set; }
    }
}
