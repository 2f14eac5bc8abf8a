using Matrix.Xml;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Map extent carried in a chat message: its corners, the WKID of its spatial reference and
    /// the sender's text colour.
    /// </summary>
    internal class ExtentElement : XmppXElement
    {
        public ExtentElement() : base("urn:dashboard:chat", "extent") { }

        public double XMin { get { return (double)Attribute("xmin"); } set { SetAttributeValue("xmin", value); } }
        public double YMin { get { return (double)Attribute("ymin"); } set { SetAttributeValue("ymin", value); } }
        public double XMax { get { return (double)Attribute("xmax"); } set { SetAttributeValue("xmax", value); } }
        public double YMax { get { return (double)Attribute("ymax"); } set { SetAttributeValue("ymax", value); } }
        public int WKID { get { return (int)Attribute("wkid"); } set { SetAttributeValue("wkid", value); } }
        public string Color { get { return (string)Attribute("color"); } set { SetAttributeValue("color", value); } }
    }
}
