/*
 * Attached string property that binds a RichTextBox's content. GetBoundDocument passes the stored
 * value through HtmlToXamlConverter, and the change callback parses that result as a XAML Section
 * and installs it as the box's new FlowDocument. SetBoundDocument passes its input through
 * HtmlFromXamlConverter before storing it. While it does so, it registers the target in a shared
 * set so that the resulting change callback skips rebuilding the document.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Diagnostics;
using System.Windows.Documents;
using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Helpers
{
    public static class RichTextboxHelper
    {
        // A HashSet to avoid possible infinite recursion
        private static HashSet<DependencyObject> _recursionProtection = new HashSet<DependencyObject>();

        /// <summary>
        /// Bindings to this property default to TwoWay, and a change also invalidates rendering.
        /// </summary>
        public static readonly DependencyProperty BoundDocument =
           DependencyProperty.RegisterAttached("BoundDocument", typeof(string),
           typeof(RichTextboxHelper), new FrameworkPropertyMetadata(
           null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender,
                OnBoundDocumentChanged));

        internal static void OnBoundDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Skips changes raised by SetBoundDocument's own SetValue, so a value written back
            // from the box does not rebuild the document it came from.
            if (_recursionProtection.Contains(d))
                return;

            RichTextBox rtb = d as RichTextBox;
            if (rtb == null)
                return;

            try
            {
                string htmlStr = GetBoundDocument(d);

                // Existing blocks are cleared before parsing, so an empty value or a parse failure
                // leaves the box empty. Failures are only written to trace output.
                rtb.Document.Blocks.Clear();
                if (!string.IsNullOrEmpty(htmlStr))
                {
                    using (MemoryStream reader = new MemoryStream(Encoding.UTF8.GetBytes(htmlStr)))
                    {
                        ParserContext context = new ParserContext();
                        // Maps the default and x prefixes to the WPF namespaces so that unprefixed
                        // elements in the converted markup resolve to WPF document types.
                        context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                        context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");

                        FlowDocument doc = new FlowDocument();
                        Section section = XamlReader.Load(reader, context) as Section;

                        doc.Blocks.Add(section);

                        rtb.Document = doc;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        public static string GetBoundDocument(DependencyObject dp)
        {
            string xaml = dp.GetValue(BoundDocument) as string;
            string html = string.Empty;
            if (!string.IsNullOrEmpty(xaml))
                html = HtmlToXamlConverter.ConvertHtmlToXaml(xaml, false);

            return html;
        }

        public static void SetBoundDocument(DependencyObject dp, string value)
        {
            // The target stays in the set only while SetValue runs, which covers the synchronous
            // change callback.
            _recursionProtection.Add(dp);

            string html = value;
            string xaml = HtmlFromXamlConverter.ConvertXamlToHtml(html, true);
            dp.SetValue(BoundDocument, xaml);

            _recursionProtection.Remove(dp);
        }
    }
}
