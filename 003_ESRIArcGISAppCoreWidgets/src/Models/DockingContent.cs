using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    [DataContract]
    [KnownType(typeof(WidgetDockingContent))]
    [KnownType(typeof(SplitContainerDockingContent))]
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

    /// <summary>
    /// A split of the dock site: the children side by side (horizontal) or one above the other
    /// (vertical), each given its share of the space by the size at the same index.
    /// </summary>
    [DataContract(Name = "container")]
    internal class SplitContainerDockingContent : DockingContent
    {
        public SplitContainerDockingContent()
        {
            Type = DockingContentType.SplitContainer;
        }

        [DataMember(Name = "orientation")]
        public SplitContainerOrientation Orientation { get; set; }

        [DataMember(Name = "children")]
        public DockingContent[] Children { get; set; }

        [DataMember(Name = "sizes")]
        public double[] Sizes { get; set; }
    }
}
