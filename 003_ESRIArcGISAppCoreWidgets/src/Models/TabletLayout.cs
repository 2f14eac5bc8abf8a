/*
 * Saved tablet layout: the id of the map widget, and panels that each have a PanelType and the ids
 * of the widgets they hold.
 */
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    [DataContract]
    internal class TabletLayout
    {
        [DataMember(Name = "mapWidgetId")]
        public string MapWidgetId { get; set; }

        [DataMember(Name = "panels")]
        public Panel[] Panels { get; set; }
    }

    [DataContract]
    internal class Panel
    {
        [DataMember(Name = "layoutType")]
        public PanelType LayoutType { get; set; }

        [DataMember(Name = "widgetIds")]
        public string[] WidgetIds { get; set; }
    }
}
