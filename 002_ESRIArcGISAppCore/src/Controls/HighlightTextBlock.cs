/*
 * Shows a TextBlock's text with each case-insensitive occurrence of a search string drawn on a
 * highlight brush. Setting HighlightText triggers OnTextChanged, which calls HighlightSelection to
 * rebuild the Inlines from the current Text: highlighted matches become Runs with a background,
 * and the other pieces stay plain text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Text.RegularExpressions;

namespace ESRI.ArcGIS.AppCore.Controls
{
    public class HighlightTextBlock : TextBlock
    {
        /// <summary>
        /// Used as the Run background for matches; by default it is a gray brush at 0.4 opacity.
        /// </summary>
        public static readonly DependencyProperty HighlightBrushProperty =
            DependencyProperty.Register("HighlightBrush", typeof(Brush), typeof(HighlightTextBlock),
                new PropertyMetadata(new SolidColorBrush(Colors.Gray) { Opacity = 0.4 }));

        public static readonly DependencyProperty HighlightTextProperty =
            DependencyProperty.Register("HighlightText", typeof(string), typeof(HighlightTextBlock),
                new PropertyMetadata(null, OnTextChanged));
        public HighlightTextBlock()
            : base()
        {
            DefaultStyleKey = typeof(HighlightTextBlock);
        }
        /// <summary>
        /// Gets or sets the brush. Default is Gray 0.4.
        /// </summary>
        /// <value>The highlight brush.</value>
        public Brush HighlightBrush
        {
            get { return (Brush)GetValue(HighlightBrushProperty); }
            set { SetValue(HighlightBrushProperty, value); }
        }
        /// <summary>
        /// Gets or sets the highlight text.
        /// </summary>
        /// <value>The highlight text.</value>
        public string HighlightText
        {
            get { return (string)GetValue(HighlightTextProperty); }
            set { SetValue(HighlightTextProperty, value); }
        }
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighlightTextBlock tb = d as HighlightTextBlock;
            if (tb != null)
            {
                tb.HighlightSelection();
            }
        }
        private void HighlightSelection()
        {
            string[] strings;
            // With no search text, the inlines are reset to the whole Text as one plain piece.
            if (string.IsNullOrEmpty(HighlightText))
            {
                strings = new string[] { Text };
                this.Inlines.Clear();
                this.Inlines.Add(strings[0]);
                return;
            }
            // The escaped text is wrapped in a capture group so that Split keeps the matched
            // pieces. For example, Text "Main map" with HighlightText "ma" splits into "", "Ma",
            // "in ", "ma", "p".
            Regex re = new Regex(string.Format("({0})", Regex.Escape(HighlightText)), RegexOptions.IgnoreCase);
            strings = re.Split(Text);
            this.Inlines.Clear();
            foreach (string s in strings)
            {
                // A piece between matches cannot contain the pattern, so only the captured pieces
                // match here and get the brush.
                if (re.Match(s).Success)
                {
                    Run run = new Run(s);
                    run.Background = HighlightBrush;
                    this.Inlines.Add(run);
                }
                else
                {
                    this.Inlines.Add(s);
                }
            }
        }
    }
}
