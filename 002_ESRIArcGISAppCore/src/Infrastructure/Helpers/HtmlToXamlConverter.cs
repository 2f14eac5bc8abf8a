/*
 * Tokenises html with one regex and builds the xaml with a stack of open elements, each paired
 * with the html tag name that closes it. Text and inline tags go into InlineParent, which opens a
 * paragraph, and inside a list also a list item, wherever a block sits on top. Block tags go
 * through Open, which first pops any open paragraph and inlines. A closing tag pops down to its
 * matching entry and is ignored when nothing matches, so unbalanced html still gives well-formed
 * xaml.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Helpers
{
    // Turns the html a rich text box keeps into flow document xaml (no namespace declarations):
    // paragraphs, sections, lists, bold, italic, underline, spans with style, links and breaks.
    internal static class HtmlToXamlConverter
    {
        /// <summary>
        /// The alternatives, in order, are a comment; a tag, with groups for closing slash, name,
        /// attributes and self-closing slash; a run of text; or a lone &lt; that isn't a tag, which
        /// has no name group and is kept as text.
        /// </summary>
        private static readonly Regex Token = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z][a-zA-Z0-9]*)([^>]*?)(/?)>|[^<]+|<", RegexOptions.Singleline);
        /// <summary>
        /// A value may be double-quoted, single-quoted or bare; exactly one of groups 2 to 4 holds
        /// it.
        /// </summary>
        private static readonly Regex Attribute = new Regex(@"([a-zA-Z-]+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))");
        /// <summary>
        /// Tags whose whole content is dropped.
        /// </summary>
        private static readonly HashSet<string> Skipped = new HashSet<string> { "head", "title", "style", "script" };
        /// <summary>
        /// Tags that become block elements; every other kept tag becomes an inline element or a
        /// break.
        /// </summary>
        private static readonly HashSet<string> Blocks = new HashSet<string> { "p", "div", "ul", "ol", "li", "blockquote", "h1", "h2", "h3", "h4", "h5", "h6" };

        public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
        {
            var root = new XElement(asFlowDocument ? "FlowDocument" : "Section");
            var stack = new Stack<KeyValuePair<string, XElement>>();
            // The root sits at the bottom under an empty key, and a tag name always starts with a
            // letter, so no closing tag pops it.
            stack.Push(new KeyValuePair<string, XElement>("", root));
            string skipping = null;
            foreach (Match token in Token.Matches(htmlString ?? ""))
            {
                if (token.Value.StartsWith("<!--"))
                    continue;
                var name = token.Groups[2].Value.ToLowerInvariant();
                // Inside a skipped tag every token is dropped until that same tag closes; nested
                // tags of the same name aren't counted.
                if (skipping != null)
                {
                    if (token.Groups[1].Value == "/" && name == skipping)
                        skipping = null;
                    continue;
                }
                if (!token.Groups[2].Success)
                {
                    var text = WebUtility.HtmlDecode(token.Value);
                    var top = stack.Peek().Value;
                    // Whitespace-only text between blocks is dropped, but kept inside a paragraph
                    // or inline, where it separates words. Example: in <p>a <b>b</b></p> the space
                    // after a stays in the Run.
                    if (text.Trim().Length > 0 || IsInline(top) || top.Name.LocalName == "Paragraph")
                        InlineParent(stack).Add(new XElement("Run", text));
                }
                else if (Skipped.Contains(name))
                {
                    // A self-closing <script/> starts no skipping, and a stray closing tag of
                    // these names is ignored.
                    if (token.Groups[1].Value == "" && token.Groups[4].Value == "")
                        skipping = name;
                }
                else if (token.Groups[1].Value == "/")
                {
                    // The stack pops down to and including the nearest entry opened by that tag,
                    // which also closes anything still open inside it. A closing tag with no open
                    // match, like </br> or </html>, changes nothing.
                    if (stack.Any(e => e.Key == name))
                        while (stack.Pop().Key != name) { }
                }
                else if (name == "br")
                    InlineParent(stack).Add(new XElement("LineBreak"));
                else
                {
                    var element = Open(name, token.Groups[3].Value, stack);
                    // Self-closing tags are added but not pushed; html and body give null and are
                    // neither, so their content lands in the enclosing element.
                    if (element != null && token.Groups[4].Value == "")
                        stack.Push(new KeyValuePair<string, XElement>(name, element));
                }
            }
            // Whitespace in runs is written exactly as parsed.
            return root.ToString(SaveOptions.DisableFormatting);
        }

        private static XElement Open(string name, string attributes, Stack<KeyValuePair<string, XElement>> stack)
        {
            XElement element;
            if (Blocks.Contains(name))
            {
                // A block ends the open paragraph and inline elements.
                while (IsInline(stack.Peek().Value) || stack.Peek().Value.Name.LocalName == "Paragraph" && stack.Count > 1)
                    stack.Pop();
                if (name == "li")
                {
                    // An li outside a list gets an implicit List, pushed under ul so that a later
                    // </ul> closes it.
                    if (stack.Peek().Value.Name.LocalName != "List")
                        BlockParent(stack).Add(Push(stack, "ul", new XElement("List")));
                    element = new XElement("ListItem");
                }
                else if (name == "ul" || name == "ol")
                    element = new XElement("List", new XAttribute("MarkerStyle", name == "ol" ? "Decimal" : "Disc"));
                else if (name == "div" || name == "blockquote")
                    element = new XElement("Section");
                else
                {
                    element = new XElement("Paragraph");
                    if (name[0] == 'h')
                    {
                        element.Add(new XAttribute("FontWeight", "Bold"));
                        // A heading becomes a bold paragraph sized 32 - 3n: h1 gives 29 and h6
                        // gives 14.
                        element.Add(new XAttribute("FontSize", (32 - 3 * (name[1] - '0')).ToString(CultureInfo.InvariantCulture)));
                    }
                }
                BlockParent(stack).Add(element);
            }
            else if (name == "html" || name == "body")
                return null;
            else
            {
                // Any other tag, such as span, font or code, becomes a Span that keeps its content
                // and whatever style its attributes give.
                element = new XElement(name == "b" || name == "strong" ? "Bold"
                    : name == "i" || name == "em" ? "Italic"
                    : name == "u" ? "Underline"
                    : name == "a" ? "Hyperlink" : "Span");
                InlineParent(stack).Add(element);
            }
            foreach (Match attribute in Attribute.Matches(attributes))
            {
                // Entities in the value are turned into characters, for example &amp; into &.
                var value = WebUtility.HtmlDecode(attribute.Groups[2].Success ? attribute.Groups[2].Value : attribute.Groups[3].Success ? attribute.Groups[3].Value : attribute.Groups[4].Value);
                switch (attribute.Groups[1].Value.ToLowerInvariant())
                {
                    case "style":
                        // Each declaration splits at its first colon only, so a value that holds
                        // colons keeps them; a part without a colon is skipped.
                        foreach (var declaration in value.Split(';').Select(d => d.Split(new[] { ':' }, 2)).Where(d => d.Length == 2))
                            AddStyle(element, declaration[0].Trim().ToLowerInvariant(), declaration[1].Trim());
                        break;
                    // color and face are the font tag's attributes, mapped onto the matching style
                    // properties.
                    case "color":
                        AddStyle(element, "color", value);
                        break;
                    case "face":
                        AddStyle(element, "font-family", value);
                        break;
                    case "href":
                        // Only a well-formed uri on an a tag becomes NavigateUri; otherwise the
                        // link has no target.
                        if (element.Name.LocalName == "Hyperlink" && Uri.IsWellFormedUriString(value, UriKind.RelativeOrAbsolute))
                            element.SetAttributeValue("NavigateUri", value);
                        break;
                }
            }
            return element;
        }

        private static void AddStyle(XElement element, string property, string value)
        {
            var lower = value.ToLowerInvariant();
            switch (property)
            {
                case "font-weight":
                    // Numeric weights other than 700, such as 600 or 800, count as Normal.
                    element.SetAttributeValue("FontWeight", lower == "bold" || lower == "bolder" || lower == "700" ? "Bold" : "Normal");
                    break;
                case "font-style":
                    element.SetAttributeValue("FontStyle", lower == "italic" || lower == "oblique" ? "Italic" : "Normal");
                    break;
                case "text-decoration":
                    if (lower.Contains("underline"))
                        element.SetAttributeValue("TextDecorations", "Underline");
                    break;
                case "color":
                case "background-color":
                    var color = ToColor(lower);
                    if (color != null)
                        element.SetAttributeValue(property == "color" ? "Foreground" : "Background", color);
                    break;
                case "font-size":
                    double size;
                    var number = Regex.Match(lower, @"^[0-9.]+").Value;
                    // Only the leading number is read, so 12px, 12 and 12em all give 12, and pt is
                    // converted at 96/72, so 12pt gives 16. A zero, or a number that doesn't parse
                    // such as small, sets nothing.
                    if (double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out size) && size > 0)
                        element.SetAttributeValue("FontSize", (lower.EndsWith("pt") ? size * 96 / 72 : size).ToString(CultureInfo.InvariantCulture));
                    break;
                case "font-family":
                    // Quotes are removed, so 'Segoe UI', Arial becomes Segoe UI, Arial.
                    element.SetAttributeValue("FontFamily", value.Replace("'", "").Replace("\"", ""));
                    break;
                case "text-align":
                    // Alignment is set on blocks only and capitalised to the xaml value, for
                    // example center gives Center.
                    if (!IsInline(element) && (lower == "left" || lower == "right" || lower == "center" || lower == "justify"))
                        element.SetAttributeValue("TextAlignment", char.ToUpperInvariant(lower[0]) + lower.Substring(1));
                    break;
            }
        }

        // #RGB, #RRGGBB, #AARRGGBB, rgb(r,g,b) or a colour name; null for anything else.
        private static string ToColor(string value)
        {
            // Channels above 255 are clamped, so rgb(300, 0, 16) gives #FF0010.
            var rgb = Regex.Match(value, @"^rgb\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*\)$");
            if (rgb.Success)
                return "#" + string.Concat(Enumerable.Range(1, 3).Select(i => Math.Min(255, int.Parse(rgb.Groups[i].Value)).ToString("X2")));
            if (Regex.IsMatch(value, @"^#([0-9a-f]{3}|[0-9a-f]{6}|[0-9a-f]{8})$"))
                return value.Length == 4 ? "#" + string.Concat(value.Skip(1).Select(c => new string(c, 2))) : value;
            // A single lower-case word passes as a colour name without further checking; anything
            // else, such as hsl(...), gives null and sets no attribute.
            return Regex.IsMatch(value, "^[a-z]+$") ? value : null;
        }

        /// <summary>
        /// Lists the xaml elements pushed for inline html; Run and LineBreak are never pushed, so
        /// they aren't here.
        /// </summary>
        private static bool IsInline(XElement element)
        {
            var name = element.Name.LocalName;
            return name == "Bold" || name == "Italic" || name == "Underline" || name == "Hyperlink" || name == "Span";
        }

        /// <summary>
        /// Pushes the element with the html name that will close it and returns it, so create, add
        /// and push fit in one expression.
        /// </summary>
        private static XElement Push(Stack<KeyValuePair<string, XElement>> stack, string name, XElement element)
        {
            stack.Push(new KeyValuePair<string, XElement>(name, element));
            return element;
        }

        // The element a block goes into.
        private static XElement BlockParent(Stack<KeyValuePair<string, XElement>> stack)
        {
            // By the time this is called, Open has popped any paragraph and inline, so the top of
            // the stack can hold blocks.
            return stack.Peek().Value;
        }

        // The element inline content goes into; a paragraph is opened where blocks are expected.
        private static XElement InlineParent(Stack<KeyValuePair<string, XElement>> stack)
        {
            var top = stack.Peek().Value;
            var name = top.Name.LocalName;
            if (name == "Paragraph" || IsInline(top))
                return top;
            if (name == "List")
                top.Add(Push(stack, "li", new XElement("ListItem")));
            var paragraph = new XElement("Paragraph");
            stack.Peek().Value.Add(paragraph);
            // The empty key means no closing tag pops this paragraph by name; only a block tag or
            // the close of an enclosing tag ends it.
            return Push(stack, "", paragraph);
        }
    }
}
