using Matrix.Xml;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Sketches shared in a chat message: the chat graphics and the extent that shows them, both
    /// as JSON, and the sender's text colour.
    /// </summary>
    internal class GraphicsElement : XmppXElement
    {
        public GraphicsElement() : base("urn:dashboard:chat", "graphics") { }

        public string ChatGraphics { get { return GetTag("chatGraphics"); } set { SetTag("chatGraphics", value); } }
        public string Extent { get { return GetTag("extent"); } set { SetTag("extent", value); } }
        public string Color { get { return (string)Attribute("color"); } set { SetAttributeValue("color", value); } }
    }
}
