using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using Geometry = ESRI.ArcGIS.Client.Geometry.Geometry;
using ESRI.ArcGIS.Client.Symbols;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.Toolbars
{
    //ViewModel used for binding in current graphic color pickers (both for symbol and text)
    //used to implement 2-way data binding in the Chat Widget.
    //
    //This view model represents a single graphic, pending to be added to the chat message
    //and shared to this message recipients.
    //
    //It has the following properties:
    //GraphicTool - one of the values from the ChatGraphicTool enum
    //Color - the color applied to this graphic 
    //Opacity - graphic opacity: 0.0 - transparent; 1.0 - solid
    //Size - graphic size: point size; polyline width; polygon - nothing
    //FontSize - text font size
    //Graphic - an object representing a shape
    internal class PendingGraphicViewModel : ViewModel
    {
        private double _opacity;
        private double _fontSize;
        private Color _color;
        private double _size;

        //Shape: holds a Geometry representation of this graphic
        public Geometry Shape { get; set; }

        //Color: Gets or sets the view's current color, with INotifyPropertyChanged support.
        public Color Color
        {
            get { return _color; }
            set
            {
                // The brush is built after SetProperty so it carries the new colour, and it takes
                // the current Opacity, so Opacity should be set before Color for the new brush to
                // use it.
                SetProperty(ref _color, value, "Color");
                SolidColorBrush selectedBrush = new SolidColorBrush(_color);
                selectedBrush.Opacity = Opacity;
                // Only the symbol types below are recoloured; any other symbol type, or a null
                // Graphic, leaves the graphic unchanged while the stored colour still updates.
                if (Graphic != null && Graphic.Symbol is TextSymbol)
                {
                    TextSymbol textSymbol = Graphic.Symbol as TextSymbol;
                    textSymbol.Foreground = selectedBrush;
                }
                if (Graphic != null && Graphic.Symbol is SimpleMarkerSymbol)
                {
                    SimpleMarkerSymbol markerSymbol = Graphic.Symbol as SimpleMarkerSymbol;
                    markerSymbol.Color = selectedBrush;
                }
                if (Graphic != null && Graphic.Symbol is SimpleFillSymbol)
                {
                    SimpleFillSymbol simpleFillSymbol = Graphic.Symbol as SimpleFillSymbol;
                    // A fill symbol gets a new brush here, replacing any opacity set earlier on
                    // the old Fill with this view model's Opacity.
                    simpleFillSymbol.Fill = selectedBrush;
                }
                if (Graphic != null && Graphic.Symbol is SimpleLineSymbol)
                {
                    SimpleLineSymbol lineSymbol = Graphic.Symbol as SimpleLineSymbol;
                    lineSymbol.Color = selectedBrush;
                }
            }
        }

        //Size: the current size 
        public double Size
        {
            get { return _size; }
            set
            {
                SetProperty(ref _size, value, "Size");
                // Size is a marker's size or a line's width; fill and text symbols ignore it, and
                // FontSize covers text.
                if (Graphic != null && Graphic.Symbol is SimpleMarkerSymbol)
                {
                    SimpleMarkerSymbol markerSymbol = Graphic.Symbol as SimpleMarkerSymbol;
                    markerSymbol.Size = _size;
                }
                if (Graphic != null && Graphic.Symbol is SimpleLineSymbol)
                {
                    SimpleLineSymbol lineSymbol = Graphic.Symbol as SimpleLineSymbol;
                    lineSymbol.Width = _size;
                }
            }
        }

        //Graphic: Gets or sets the graphic being created
        public Graphic Graphic { get; set; }

        //GraphicTool: Gets or sets the graphic tool ID being used
        public ChatGraphicTool GraphicTool { get; set; }

        //Text: Gets or sets the graphic text (if it is a text shape)
        public string Text { get; set; }

        //FontSize: Gets or sets the size of text fon
        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                SetProperty(ref _fontSize, value, "FontSize");
                if (Graphic != null && Graphic.Symbol is TextSymbol)
                {
                    TextSymbol textSymbol = Graphic.Symbol as TextSymbol;
                    textSymbol.FontSize = _fontSize;
                }
            }
        }

        //Opacity: Gets or sets the graphic opacity
        public double Opacity
        {
            get { return _opacity; }
            set
            {
                SetProperty(ref _opacity, value, "Opacity");
                // Only fill symbols take the opacity here; markers, lines and text keep the
                // opacity of the brush made when Color was last set.
                if (Graphic != null && Graphic.Symbol is SimpleFillSymbol)
                {
                    SimpleFillSymbol simpleFillSymbol = Graphic.Symbol as SimpleFillSymbol;
                    // A fill symbol with no Fill yet is skipped, so the opacity reaches it only
                    // when Color next assigns a brush.
                    if (simpleFillSymbol.Fill != null)
                    {
                        simpleFillSymbol.Fill.Opacity = _opacity;
                    }
                }
            }
        }

    }
}
