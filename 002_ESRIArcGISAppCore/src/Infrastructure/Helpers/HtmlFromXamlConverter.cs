/*
 * Walks the parsed xaml once, depth first, and appends to one shared builder. Each known element
 * maps to an html tag with an inline STYLE built by Style, and text is html-encoded. Unknown
 * elements pass their children through without a tag, and property elements (names with a dot) are
 * dropped whole.
 */
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Helpers
{
    // Turns flow document xaml (as a rich text box saves it) into html: the counterpart of
    // HtmlToXamlConverter.
    internal static class HtmlFromXamlConverter
    {
        public static string ConvertXamlToHtml(string xamlString, bool asFullDocument)
        {
            var html = new StringBuilder();
            // Empty or null input gives an empty body; malformed xaml makes XElement.Parse throw.
            if (!string.IsNullOrEmpty(xamlString))
                Write(XElement.Parse(xamlString), html);
            // Example: <Paragraph>Hi</Paragraph> gives <P>Hi</P>, or
            // <HTML><BODY><P>Hi</P></BODY></HTML> as a full document.
            return asFullDocument ? "<HTML><BODY>" + html + "</BODY></HTML>" : html.ToString();
        }

        private static void Write(XElement element, StringBuilder html)
        {
            string tag;
            string attributes = "";
            switch (element.Name.LocalName)
            {
                case "FlowDocument":
                case "Section":
                case "TableCell":
                    tag = "DIV";
                    break;
                case "Paragraph":
                    tag = "P";
                    break;
                case "List":
                    var marker = (string)element.Attribute("MarkerStyle");
                    // Only numbered and lettered marker styles give an ordered list; any other
                    // marker, or none, gives UL.
                    tag = marker == "Decimal" || marker == "LowerLatin" || marker == "UpperLatin" || marker == "LowerRoman" || marker == "UpperRoman" ? "OL" : "UL";
                    break;
                case "ListItem":
                    tag = "LI";
                    break;
                case "Bold":
                    tag = "B";
                    break;
                case "Italic":
                    tag = "I";
                    break;
                case "Underline":
                    tag = "U";
                    break;
                case "Hyperlink":
                    tag = "A";
                    var uri = (string)element.Attribute("NavigateUri");
                    // A link without NavigateUri gets no HREF.
                    if (uri != null)
                        attributes = " HREF=\"" + WebUtility.HtmlEncode(uri) + "\"";
                    break;
                case "LineBreak":
                    html.Append("<BR />");
                    // A LineBreak has no content, so it returns before any style or children.
                    return;
                case "Run":
                case "Span":
                    tag = "SPAN";
                    break;
                default:
                    // Table rows, groups and other wrappers: only their content is kept.
                    foreach (var child in element.Elements())
                        Write(child, html);
                    return;
            }
            var style = Style(element);
            // A Run or Span with no style adds no tag, so only its text is written: <Run>Hi</Run>
            // gives Hi.
            if (tag == "SPAN" && style.Length == 0)
                tag = null;
            if (tag != null)
                html.Append('<').Append(tag).Append(attributes).Append(style.Length > 0 ? " STYLE=\"" + style + "\"" : "").Append('>');
            foreach (var node in element.Nodes())
            {
                // Text is encoded so that < and & in it stay text. Names with a dot, such as
                // Paragraph.Resources, are property elements rather than content, and are skipped
                // with everything inside them.
                var child = node as XElement;
                if (child == null)
                    html.Append(WebUtility.HtmlEncode(((XText)node).Value));
                else if (!child.Name.LocalName.Contains('.'))
                    Write(child, html);
            }
            if (tag != null)
                html.Append("</").Append(tag).Append('>');
        }

        private static string Style(XElement element)
        {
            var style = new StringBuilder();
            // Attributes not listed here, such as Margin, are dropped.
            foreach (var attribute in element.Attributes())
            {
                var value = attribute.Value;
                switch (attribute.Name.LocalName)
                {
                    case "FontWeight":
                        style.Append("font-weight:").Append(value.ToLowerInvariant()).Append(';');
                        break;
                    case "FontStyle":
                        style.Append("font-style:").Append(value.ToLowerInvariant()).Append(';');
                        break;
                    case "FontSize":
                        // Xaml font sizes are device-independent pixels at 96 per inch, so
                        // FontSize="16" becomes font-size:16px;.
                        style.Append("font-size:").Append(value).Append("px;");
                        break;
                    case "FontFamily":
                        style.Append("font-family:").Append(value).Append(';');
                        break;
                    case "Foreground":
                        style.Append("color:").Append(CssColor(value)).Append(';');
                        break;
                    case "Background":
                        style.Append("background-color:").Append(CssColor(value)).Append(';');
                        break;
                    case "TextDecorations":
                        // Only an underline carries over; other decorations are dropped.
                        if (value.Contains("Underline"))
                            style.Append("text-decoration:underline;");
                        break;
                    case "TextAlignment":
                        style.Append("text-align:").Append(value.ToLowerInvariant()).Append(';');
                        break;
                }
            }
            // The whole style is encoded because it sits inside a double-quoted attribute, where a
            // quote in a font name would otherwise end it.
            return WebUtility.HtmlEncode(style.ToString());
        }

        // #AARRGGBB becomes #RRGGBB.
        private static string CssColor(string value)
        {
            // Example: #FF336699 becomes #336699, dropping the alpha byte; any other form, such as
            // a colour name, passes through.
            return value.Length == 9 && value[0] == '#' ? "#" + value.Substring(3) : value;
        }
    }
}
