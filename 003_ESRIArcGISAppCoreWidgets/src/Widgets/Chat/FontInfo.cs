using System.Windows.Media;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// The text style chosen in the chat options.
    /// </summary>
    internal class FontInfo
    {
        public string Name { get; set; }
        public double Size { get; set; }
        public Color Color { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
    }
}
