using Matrix.Xml;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Feature shared in a chat message: its layer URL, object id and name, and the sender's text
    /// colour.
    /// </summary>
    internal class FeatureElement : XmppXElement
    {
        public FeatureElement() : base("urn:dashboard:chat", "feature") { }

        public string Url { get { return (string)Attribute("url"); } set { SetAttributeValue("url", value); } }
        public int OID { get { return (int)Attribute("oid"); } set { SetAttributeValue("oid", value); } }
        public string FeatureName { get { return (string)Attribute("name"); } set { SetAttributeValue("name", value); } }
        public string Color { get { return (string)Attribute("color"); } set { SetAttributeValue("color", value); } }
    }
}
