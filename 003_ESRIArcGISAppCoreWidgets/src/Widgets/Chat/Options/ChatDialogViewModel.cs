/*
 * Backs the chat font dialog: the constructor reads the widget's saved font settings or falls back
 * to black 12-point Segoe UI, each style setter rebuilds an HTML preview string in EnteredMessage,
 * and Ok writes the chosen font back into the widget's local settings. Settings are loaded and
 * saved through WidgetSettings keyed by the chat widget, so this dialog shares its stored
 * ChatLocalSettings with the sign-in screen.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using System.Windows;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.Options
{
    internal class ChatDialogViewModel : DialogViewModel
    {
        #region PrivateFields

        /// <summary>
        /// Widget used as the key for loading and saving ChatLocalSettings.
        /// </summary>
        private ChatWidgetViewModel _chatWidget;
        private FontFamily _selectedFontName;
        private Color _currentTextColor;
        private string _enteredMessage;
        private bool _bold;
        private bool _underline;
        private bool _italic;
        private double _fontSize;
        private bool _isColorOpen;

        #endregion PrivateFields

        #region Constructor

        /// <summary>
        /// Each assignment below runs a setter that calls UpdatePreview, so the preview is rebuilt
        /// several times; only the last rebuild, after FindDefaultFont, can include the font
        /// family.
        /// </summary>
        public ChatDialogViewModel(ChatWidgetViewModel chatWidget)
        {
            _chatWidget = chatWidget;
            // Load Local Settings
            var localSettings = WidgetSettings.LoadWidgetSettings<ChatLocalSettings>(chatWidget);

            // Local settings may be missing entirely or may lack a FontInfo; both cases fall
            // through to the default below.
            FontInfo FontInfo = null;
            if (localSettings != null)
            {
                FontInfo = localSettings.FontInfo;
            }

            if (FontInfo == null)
                FontInfo = new FontInfo() { Name = "Segoe UI", Size = 12.0, Color = Colors.Black, Bold = false, Italic = false, Underline = false };
            CurrentTextColor = FontInfo.Color;
            Bold = FontInfo.Bold;
            Underline = FontInfo.Underline;
            Italic = FontInfo.Italic;
            FontSize = FontInfo.Size;
            // If no installed family matches the saved name, SelectedFont stays null.
            FindDefaultFont(FontInfo.Name);
        }

        #endregion Constructor

        #region OK command method

        public override void Ok()
        {
            var localSettings = WidgetSettings.LoadWidgetSettings<ChatLocalSettings>(_chatWidget);
            if (localSettings == null)
                localSettings = new ChatLocalSettings();
            // Loads the settings again before saving so the stored ConnectionInfo is kept and only
            // FontInfo is replaced. If no font is selected, the saved font name (or the default) is kept.
            string fontName = SelectedFont != null ? SelectedFont.ToString()
                : (localSettings.FontInfo != null && localSettings.FontInfo.Name != null ? localSettings.FontInfo.Name : "Segoe UI");
            // Size, color and style flags come straight from the bound properties, so the edits
            // made in the dialog are what gets stored.
            localSettings.FontInfo = new FontInfo() { Name = fontName, Size = FontSize, Color = CurrentTextColor, Bold = Bold, Italic = Italic, Underline = Underline };

            WidgetSettings.SaveWidgetSettings<ChatLocalSettings>(_chatWidget, localSettings);
            base.Ok();
        }

        #endregion OK command method

        #region Bindable properties

        public FontFamily SelectedFont
        {
            get { return _selectedFontName; }
            set
            {
                SetProperty(ref _selectedFontName, value, "SelectedFont");
                UpdatePreview();
            }
        }

        public Color CurrentTextColor
        {
            get { return _currentTextColor; }
            set
            {
                SetProperty(ref _currentTextColor, value, "CurrentTextColor");
                UpdatePreview();
                // Picking a color also closes the color popup bound to IsColorOpen.
                IsColorOpen = false;
            }
        }

        public string EnteredMessage
        {
            get { return _enteredMessage; }
            set { SetProperty(ref _enteredMessage, value, "EnteredMessage"); }
        }

        public bool Bold
        {
            get { return _bold; }
            set
            {
                SetProperty(ref _bold, value, "Bold");
                UpdatePreview();
            }
        }

        public bool Underline
        {
            get { return _underline; }
            set
            {
                SetProperty(ref _underline, value, "Underline");
                UpdatePreview();
            }
        }

        public bool Italic
        {
            get { return _italic; }
            set
            {
                SetProperty(ref _italic, value, "Italic");
                UpdatePreview();
            }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                SetProperty(ref _fontSize, value, "FontSize");
                UpdatePreview();
            }
        }

        public bool IsColorOpen
        {
            get { return _isColorOpen; }
            set
            {
                SetProperty(ref _isColorOpen, value, "IsColorOpen");
            }
        }

        #endregion Bindable properties

        #region UpdatePreview

        /// <summary>
        /// Builds an HTML fragment that shows the localized preview text centered in the current
        /// style, and stores it in EnteredMessage for the view to bind. For example, size 12, bold,
        /// black and no font selected gives a paragraph style of font-size:12; and a span style of
        /// font-weight:bold;font-style:normal;color:#FF000000;.
        /// </summary>
        public void UpdatePreview()
        {
            var b = "<HTML><BODY><P STYLE=\"text-align:Center;";
            b += "font-size:" + FontSize.ToString() + ";";
            // The font-family rule is left out while no font is selected.
            if (SelectedFont != null)
                b += "font-family:" + SelectedFont.ToString() + ";";
            b += "\"><SPAN STYLE=\"font-weight:";
            if (Bold)
                b += "bold;";
            else b += "normal;";
            if (Italic)
                b += "font-style:italic;";
            else b += "font-style:normal;";
            b += "color:" + CurrentTextColor.ToString() + ";";
            // No text-decoration rule is written when underline is off, so the default applies.
            if (Underline)
                b += "text-decoration:underline;";
            b += "\">" + StringResources.ChatPreviewText + "</SPAN></P></BODY></HTML>";
            EnteredMessage = b;
        }

        #endregion UpdatePreview

        #region FindDefaultFont

        /// <summary>
        /// Scans the installed font families for a case-insensitive name match and selects the
        /// first one; the SelectedFont setter then refreshes the preview.
        /// </summary>
        private void FindDefaultFont(string fontName)
        {
            foreach (FontFamily fontFamily in Fonts.SystemFontFamilies)
            {
                if (string.Compare(fontName, fontFamily.ToString(), true) == 0)
                {
                    SelectedFont = fontFamily;
                    break;
                }
            }
        }

        #endregion
    }
}
