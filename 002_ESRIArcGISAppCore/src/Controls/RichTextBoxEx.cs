using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure.Helpers;

namespace ESRI.ArcGIS.AppCore.Controls
{
    public class RichTextBoxEx : RichTextBox
    {        
        /// <summary>
        /// True only while UpdateText assigns Html, so OnHtmlChanged returns early instead of
        /// rebuilding the Document from HTML that was just produced from it.
        /// </summary>
        private bool _ignoreHtmlUpdate;

        public RichTextBoxEx()
        {
        }

        #region Dependency Properties

        /// <summary>
        /// Registered read-only, so only this class can set the value through the private setter;
        /// bindings read it through the public IsTextBoldProperty.
        /// </summary>
        internal static readonly DependencyPropertyKey IsTextBoldKey = DependencyProperty.RegisterReadOnly("IsTextBold",
            typeof(bool), typeof(RichTextBoxEx), new PropertyMetadata(false));

        public static readonly DependencyProperty IsTextBoldProperty = IsTextBoldKey.DependencyProperty;

        /// <summary>
        /// Bold Button Status Change
        /// </summary>
        public bool IsTextBold
        {
            get { return (bool)GetValue(IsTextBoldProperty); }
            private set { SetValue(IsTextBoldKey, value); }
        }
        internal static readonly DependencyPropertyKey IsTextItalicKey = DependencyProperty.RegisterReadOnly("IsTextItalic",
          typeof(bool), typeof(RichTextBoxEx), new PropertyMetadata(false));

        public static readonly DependencyProperty IsTextItalicProperty = IsTextItalicKey.DependencyProperty;

        /// <summary>
        /// Italic Button Status Change
        /// </summary>
        public bool IsTextItalic
        {
            get { return (bool)GetValue(IsTextItalicProperty); }
            private set { SetValue(IsTextItalicKey, value); }
        }
        internal static readonly DependencyPropertyKey IsTextUnderlineKey = DependencyProperty.RegisterReadOnly("IsTextUnderline",
          typeof(bool), typeof(RichTextBoxEx), new PropertyMetadata(false));

        public static readonly DependencyProperty IsTextUnderlineProperty = IsTextUnderlineKey.DependencyProperty;

        /// <summary>
        /// UnderLine Button Status Change
        /// </summary>
        public bool IsTextUnderline
        {
            get { return (bool)GetValue(IsTextUnderlineProperty); }
            private set { SetValue(IsTextUnderlineKey, value); }
        }

        /// <summary>
        /// Implementation of text color in dependency property.
        /// </summary>
        public static readonly DependencyProperty TextColorProperty =
            DependencyProperty.Register("TextColor", typeof(Color), typeof(RichTextBoxEx), new PropertyMetadata(
                Colors.Black, OnTextColorPropertyChanged));

        /// <summary>
        /// True while UpdateDependencyProperties copies the selection's formatting into the
        /// properties; it blocks re-entry into that method and stops OnTextColorPropertyChanged
        /// from painting the selection with a color it just read from it.
        /// </summary>
        private bool _updatingDependencyProperties;
        /// <summary>
        /// Applies a new TextColor to a non-empty selection as a solid foreground brush; with only
        /// a caret, nothing changes here and OnPreviewTextInput applies the color to the next typed
        /// character instead.
        /// </summary>
        private static void OnTextColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var richTextBoxEx = d as RichTextBoxEx;
            if (richTextBoxEx == null || richTextBoxEx._updatingDependencyProperties)
                return;

            if (!richTextBoxEx.Selection.IsEmpty)
            {
                richTextBoxEx.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush((Color)e.NewValue));
            }
        }

        /// <summary>
        /// Represents the colors of various text
        /// </summary>
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        #endregion Dependency Properties
        
        // This method is invoked when the user selects something in the control.
        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Refreshes the bold, italic, underline and color properties so that bound toolbar
            // state follows the formatting at the new selection.
            UpdateDependencyProperties();
        }

        /// <summary>
        /// Overridden method of System.Windows.Controls.TextBoxBase, this function is called
        /// whenever the text inside the TextBox changes.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Each change refreshes the formatting flags and then re-serializes the whole document
            // into PlainText and Html, so the work grows with the document size.
            UpdateDependencyProperties();
            UpdateText();        
        }
        
        /// <summary>
        /// Runs before the key is applied: a space is handled before it is inserted, so the caret
        /// still sits right after the word to test, and a backspace is checked before anything is
        /// deleted so that it can be suppressed.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // Catch spaces for recognition of the hyperlinks.
            if (e.Key == Key.Space)
            {
                RecognizeHyperlink();
            }
            else if (e.Key == Key.Back) // Catch backspaces for disabling of a hyperlinking of the last word.
            {
                UndoHyperlink(e);
            }
        }
        
        /// <summary>
        /// Change Hyperlink into Simple Text if it presents in the caret position
        /// </summary>
        private void UndoHyperlink()
        {
            Hyperlink hyperlink = GetHyperlinkAncestor(CaretPosition);
            if (hyperlink != null)
            {
                // GetOffsetToPosition toward an earlier pointer is negative, hence Math.Abs.
                // Removing the Hyperlink drops its opening symbol, which lies before the caret, so
                // the saved offset minus one still points at the same text: offset 12 inside the
                // link becomes 11 after unwrapping.
                int editingPosition = Math.Abs(CaretPosition.GetOffsetToPosition(CaretPosition.DocumentStart));
                ConvertHyperlinkToSimpleText(hyperlink);
                CaretPosition = CaretPosition.DocumentStart.GetPositionAtOffset(editingPosition - 1);
            }
        }

        /// <summary>
        /// Looks one insertion position back, where the backspace would delete. If that position
        /// belongs to a hyperlink other than the caret's, the link is unwrapped and the key is
        /// marked handled, so this backspace removes the link rather than a character. At the
        /// document start the lookup returns null and the backspace proceeds normally.
        /// </summary>
        private void UndoHyperlink(System.Windows.Input.KeyEventArgs e)
        {
            Hyperlink backspacePositionHyperlink;
            TextPointer backspacePosition = CaretPosition.GetNextInsertionPosition(LogicalDirection.Backward);
            if (backspacePosition != null 
                && IsHyperlinkBoundaryCrossed(CaretPosition, backspacePosition, out backspacePositionHyperlink))
            {
                ConvertHyperlinkToSimpleText(backspacePositionHyperlink);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called on space before the space is inserted; if the caret is already inside a
        /// hyperlink, that link is unwrapped and no new one is created.
        /// </summary>
        private void RecognizeHyperlink()
        {
            Hyperlink parentHyperlink = GetHyperlinkAncestor(this.CaretPosition);

            // If we are already inside a hyperlink then disable it in favor of text.
            if (parentHyperlink != null)
            {
                UndoHyperlink();
                return;
            }

            string textInRun = this.CaretPosition.GetTextInRun(LogicalDirection.Backward);
            string[] wordsInRun = textInRun.Split(' ');

            if (wordsInRun != null && wordsInRun.Length > 0)
            {
                string lastWord = wordsInRun[wordsInRun.Length - 1];

                // Empty when the run ends in a space, for example "abc " splits into "abc" and "",
                // so no link is made.
                if (string.IsNullOrEmpty(lastWord))
                {
                    return;
                }

                int wordLength = lastWord.Length;

                Uri uriResult = null;

                try
                {
                    // If someone uses a www word we consider it as valid hyperlink, thus we replace it with the http:// inside
                    // the real hyperlink, although the text itself stays for what it was.
                    if (lastWord.ToLower().StartsWith("www."))
                    {
                        lastWord = string.Format("http://{0}", lastWord);
                    }

                    // Words without one of these prefixes leave uriResult null and no link is
                    // created; a prefixed word that Uri cannot parse ends recognition through the
                    // catch.
                    if (lastWord.ToLower().StartsWith("http://") || lastWord.ToLower().StartsWith("https://") || lastWord.StartsWith("\\"))
                    {
                        uriResult = new Uri(lastWord);
                    }
                }
                catch (UriFormatException)
                {
                    return;
                }

                if (uriResult != null)
                {
                    TextPointer hyperLinkEnd = this.CaretPosition;
                    // Offsets count symbols, so stepping back by wordLength lands on the word
                    // start only when the word sits in a single run with no element boundaries
                    // inside it.
                    TextPointer hyperLinkStart = hyperLinkEnd.GetPositionAtOffset(-wordLength);

                    // The constructor wraps the existing text between the two pointers in place;
                    // the URI goes into NavigateUri and, as its AbsoluteUri string, into Tag, and
                    // the wrapped text is colored blue.
                    Hyperlink hyperlink = new Hyperlink(hyperLinkStart, hyperLinkEnd);
                    hyperlink.NavigateUri = uriResult;
                    hyperlink.Tag = uriResult.AbsoluteUri;

                    TextRange newHyperlinkRange = new TextRange(hyperlink.ContentStart, hyperlink.ContentEnd);
                    newHyperlinkRange.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(Colors.Blue));
                }
            }
        }

        /// <summary>
        /// Replaces Hyperlink with a simple text with the previous state of all inlines.
        /// </summary>
        /// <param name="hyperlink">Hyperlink that will be removed</param>
        private void ConvertHyperlinkToSimpleText(Hyperlink hyperlink)
        {
            // The children are copied to an array first because the collection shrinks as they are
            // removed. Walking from last to first and inserting each one right after the hyperlink
            // keeps their order: children A, B end up as hyperlink, A, B, and then the emptied
            // hyperlink is removed.
            InlineCollection hyperlinkContainer = hyperlink.Inlines;
            Inline[] hyperlinkBody = new Inline[hyperlinkContainer.Count];
            hyperlinkContainer.CopyTo(hyperlinkBody, 0);

            // Move all words from hyperlink's body out of it with preserving the order.
            for (int i = hyperlinkBody.Length - 1; i >= 0; i--)
            {
                hyperlinkContainer.Remove(hyperlinkBody[i]);
                hyperlink.SiblingInlines.InsertAfter(hyperlink, hyperlinkBody[i]);
            }

            hyperlink.SiblingInlines.Remove(hyperlink);
        }

        private bool IsHyperlinkBoundaryCrossed(TextPointer caretPosition, TextPointer backspacePosition,
            out Hyperlink backspacePositionHyperlink)
        {
            // Returns true when the caret is outside any link but the previous position is inside
            // one, or when the two positions lie in different links. A caret inside a link with
            // plain text before it, or two positions in the same link, gives false, so the
            // backspace deletes normally. The out value is always the link at the backspace
            // position, or null.
            Hyperlink caretPositionHyperlink = GetHyperlinkAncestor(caretPosition);
            backspacePositionHyperlink = GetHyperlinkAncestor(backspacePosition);

            // Case when a point is outside of a hyperlink (e.g. HyperlinkASD[] ) and we are trying to remove
            // last letter (e.g. HyperlinkAS|D) with backspace.
            if (caretPositionHyperlink == null && backspacePositionHyperlink != null)
                return true;

            // Case when boundary between two hyperlinks is crossed with a backspace 
            // (e.g. HyperlinkAS|[]ParallelHyperlinkASD - simple text now).
            if (caretPositionHyperlink != null && backspacePositionHyperlink != null)
            {
                if (caretPositionHyperlink != backspacePositionHyperlink)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Retrieves an ancestor of the type Inline of the current inline
        /// </summary>
        /// <param name="position">position in the inline</param>
        /// <returns>Inline object, ancestor or null</returns>
        private Hyperlink GetHyperlinkAncestor(TextPointer position)
        {
            // Walks up through Parent while it is an Inline and returns the nearest Hyperlink; the
            // walk stops at the first non-inline parent, such as a Paragraph, giving null.
            for (Inline parent = position.Parent as Inline; parent != null; parent = parent.Parent as Inline)
            {
                if (parent is Hyperlink)
                    return parent as Hyperlink;
            }
            return null;
        }

        /// <summary>
        /// Runs before a character is inserted. Inside a Run, TextColor is applied to the
        /// selection, so it also governs the text typed next. Where the caret has no Run, an empty
        /// Run carrying the color is inserted at the caret to receive the character.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            //Getting the parent of the caret.
            Run currentRun = CaretPosition.Parent as Run;

            if (currentRun != null)
            {
                //Apply the current color to the selection, so the newly typed character gets it too.
                Selection.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(TextColor));
            }
            else
            {
                //If run is null, it means at caret position there is no run. Create a new run with current colour.
                currentRun = new Run("", CaretPosition);
                currentRun.Foreground = new SolidColorBrush(TextColor);
            }
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);

            // After the input is applied, the flags and the Html and PlainText properties are
            // refreshed, and then any hyperlink now containing the caret is unwrapped, so typing
            // inside a recognized link turns it back into plain text.
            UpdateDependencyProperties();
            UpdateText();
            UndoHyperlink();
        }

        /// <summary>
        /// PlainText gets the range's text, and the XAML saved from the same range is decoded as
        /// UTF-8, converted by HtmlFromXamlConverter and assigned to Html. _ignoreHtmlUpdate is
        /// raised around that assignment so OnHtmlChanged does not parse the result back into the
        /// Document while the user types.
        /// </summary>
        private void UpdateText()
        {            
            TextRange textRange = new TextRange(Document.ContentStart, Document.ContentEnd);
            PlainText = textRange.Text;
            using (MemoryStream stream = new MemoryStream())
            {
                textRange.Save(stream, DataFormats.Xaml);
                string xamlText = Encoding.UTF8.GetString(stream.ToArray());
                _ignoreHtmlUpdate = true;
                Html = HtmlFromXamlConverter.ConvertXamlToHtml(xamlText, false);
                _ignoreHtmlUpdate = false;
            }
        }

        /// <summary>
        /// For mixed formatting, GetPropertyValue returns DependencyProperty.UnsetValue, which
        /// equals neither Bold nor Italic and is not a brush, so a mixed selection reads as not
        /// bold and not italic and leaves TextColor unchanged.
        /// </summary>
        private void UpdateDependencyProperties()
        {
            if (_updatingDependencyProperties)
            {
                return;
            }

            // Raised before TextColor is written so that OnTextColorPropertyChanged skips applying
            // back the color it just read.
            _updatingDependencyProperties = true;
            IsTextBold = Selection.GetPropertyValue(TextElement.FontWeightProperty).Equals(FontWeights.Bold);
            IsTextItalic = Selection.GetPropertyValue(TextElement.FontStyleProperty).Equals(FontStyles.Italic);
            SolidColorBrush fontColor = (Selection.GetPropertyValue(Paragraph.ForegroundProperty) as SolidColorBrush);
            // TextColor follows only a non-empty selection; with just a caret it keeps the color
            // the user chose last.
            if (fontColor != null && !Selection.IsEmpty)
            {
                TextColor = fontColor.Color;
            }

            object textDecorations = Selection.GetPropertyValue(Paragraph.TextDecorationsProperty);
            if (textDecorations != null && textDecorations is TextDecorationCollection)
            {
                TextDecorationCollection textDecorationCollection = (TextDecorationCollection)textDecorations;
                // Underline counts only when the first decoration in the collection is an
                // underline; a strikethrough alone, for example, gives false.
                IsTextUnderline = textDecorationCollection.Count > 0 && textDecorationCollection[0].Location
                                  == TextDecorationLocation.Underline;
            }
            else
            {
                IsTextUnderline = false;
            }
            _updatingDependencyProperties = false;
        }

        #region Html Property

        /// <summary>
        /// Binds two-way by default, so a bound source receives the HTML that UpdateText produces,
        /// and a value pushed from the source reloads the document through OnHtmlChanged.
        /// </summary>
        public static readonly DependencyProperty HtmlProperty =
            DependencyProperty.Register("Html", typeof(string), typeof(RichTextBoxEx),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnHtmlChanged));

        public string Html
        {
            get { return (string)GetValue(HtmlProperty); }
            set { SetValue(HtmlProperty, value); }
        }

        /// <summary>
        /// Rebuilds the Document from the new Html unless UpdateText is the one writing it. Null or
        /// empty HTML is replaced by a skeleton that carries the current bold, italic and color
        /// state. The converted XAML is parsed with the presentation namespace as default and x for
        /// the XAML namespace, and the resulting Section becomes the only block of a new
        /// FlowDocument. The old blocks are cleared first, so empty XAML or a parse failure, which
        /// is only written to Trace, leaves the box empty.
        /// </summary>
        public static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rtb = d as RichTextBoxEx;
            if (rtb._ignoreHtmlUpdate)
            {
                return;
            }

            if (rtb == null)
            {
                return;
            }

            string html = rtb.Html;
            if (string.IsNullOrEmpty(html))
            {
                html = ApplyStylesToText(rtb);
            }

            string xaml = HtmlToXamlConverter.ConvertHtmlToXaml(html, false);
            rtb.Document.Blocks.Clear();
            try
            {
                if (!string.IsNullOrEmpty(xaml))
                {
                    using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xaml)))
                    {
                        var parserContext = new ParserContext();
                        parserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                        parserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
                        FlowDocument flowDocument = new FlowDocument();                       
                        Section section = XamlReader.Load(stream, parserContext) as Section;
                        flowDocument.Blocks.Add(section);
                        rtb.Document = flowDocument;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
        
        /// <summary>
        /// Builds one DIV whose style holds the current weight, style and color; for example, bold,
        /// not italic and black gives font-weight:bold;font-style:normal;color:#FF000000, because
        /// Color.ToString yields #AARRGGBB. When underline is set, an empty underlined SPAN is
        /// added inside the paragraph.
        /// </summary>
        private static string ApplyStylesToText(RichTextBoxEx rtb)
        {
            string htmlStyle = "<HTML><BODY><DIV STYLE=\"font-weight:";
            if (rtb.IsTextBold)
            {
                htmlStyle += "bold";
            }
            else
            {
                htmlStyle += "normal";
            }

            htmlStyle += ";font-style:";
            if (rtb.IsTextItalic)
            {
                htmlStyle += "italic";
            }
            else
            {
                htmlStyle += "normal";
            }

            htmlStyle += ";" + "color:" + rtb.TextColor.ToString() + ";\"";
            htmlStyle += "><P>";
            if (rtb.IsTextUnderline)
            {
                htmlStyle += "<SPAN STYLE=\"text-decoration:underline;\">";
                htmlStyle += "</SPAN>";
            }
            htmlStyle += "</P></DIV></BODY></HTML>";

            return htmlStyle;
        } 
        #endregion
        
        #region PlainText Property

        /// <summary>
        /// Read-only with an empty-string default; UpdateText writes the full document text to it
        /// after each change.
        /// </summary>
        internal static readonly DependencyPropertyKey PlainTextKey = DependencyProperty.RegisterReadOnly("PlainText",
            typeof(string), typeof(RichTextBoxEx), new PropertyMetadata(""));

        public static readonly DependencyProperty PlainTextProperty = PlainTextKey.DependencyProperty;

        public string PlainText
        {
            get { return (string)GetValue(PlainTextProperty); }
            set { SetValue(PlainTextKey, value); }
        }
        #endregion
    }
}
