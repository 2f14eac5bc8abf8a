/*
 * Holds one drawn chat graphic: its geometry plus the opacity, size, color, drawing tool, text and
 * font size used to show it, each marked as a data member for serialization.
 */
using System.Runtime.Serialization;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.Toolbars;
using ESRI.ArcGIS.Client.Geometry;
using Geometry = ESRI.ArcGIS.Client.Geometry.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal class ChatGraphic : ViewModel
    {
        [DataMember]
        public Geometry Shape { get; set; }

        [DataMember]
        public double Opacity { get; set; }

        [DataMember]
        public double Size { get; set; }

        [DataMember]
        public Color Color { get; set; }

        /// <summary>
        /// Records which chat toolbar tool produced the shape.
        /// </summary>
        [DataMember]
        public ChatGraphicTool GraphicTool { get; set; }

        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public double FontSize { get; set; }
    }
}
