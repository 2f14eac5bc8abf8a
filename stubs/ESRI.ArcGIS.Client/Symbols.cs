// Stand-in for the mapping runtime's symbols (kept as values, nothing drawn).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace ESRI.ArcGIS.Client.Symbols
{
    public abstract class Symbol
    {
        public ControlTemplate ControlTemplate { get; set; }

        public static Symbol FromJson(string json)
        {
            var d = Geometry.Geometry.Json.DeserializeObject(json) as IDictionary<string, object>;
            if (d == null || !d.TryGetValue("type", out var type)) return null;
            Brush ColorOf(string key) => d.TryGetValue(key, out var c) && c is IList rgba && rgba.Count >= 3
                ? new SolidColorBrush(Color.FromArgb(rgba.Count > 3 ? Convert.ToByte(rgba[3]) : (byte)255, Convert.ToByte(rgba[0]), Convert.ToByte(rgba[1]), Convert.ToByte(rgba[2]))) : null;
            double Num(string key) => d.TryGetValue(key, out var v) && v != null ? Convert.ToDouble(v) : 0;
            var outline = d.TryGetValue("outline", out var o) && o is IDictionary<string, object> od ? od : null;
            // Only the simple marker, line, fill and text types are read, and any other type gives
            // null, where the runtime also reads picture symbols. The style and font members are
            // skipped, so markers stay circles and lines stay solid.
            switch (type as string)
            {
                case "esriSMS": return new SimpleMarkerSymbol { Color = ColorOf("color"), Size = Num("size") };
                case "esriSLS": return new SimpleLineSymbol { Color = ColorOf("color"), Width = Num("width") };
                case "esriSFS":
                    var fill = new SimpleFillSymbol { Fill = ColorOf("color") };
                    if (outline != null) { var line = (SimpleLineSymbol)FromJson(Geometry.Geometry.Json.Serialize(outline)); fill.BorderBrush = line?.Color; fill.BorderThickness = line?.Width ?? 0; }
                    return fill;
                case "esriTS": return new TextSymbol { Text = d.TryGetValue("text", out var t) ? t as string : null, Foreground = ColorOf("color") };
                default: return null;
            }
        }
    }

    public class MarkerSymbol : Symbol { }

    public class SimpleMarkerSymbol : MarkerSymbol
    {
        public enum SimpleMarkerStyle { Circle }
        public Brush Color { get; set; }
        public double Size { get; set; }
        public SimpleMarkerStyle Style { get; set; }
    }

    public class LineSymbol : Symbol
    {
        public Brush Color { get; set; }
        public double Width { get; set; }
    }

    public class SimpleLineSymbol : LineSymbol { }

    public class FillSymbol : Symbol
    {
        public Brush Fill { get; set; }
        public Brush BorderBrush { get; set; }
        public double BorderThickness { get; set; }
    }

    public class SimpleFillSymbol : FillSymbol { }

    public class TextSymbol : Symbol
    {
        public string Text { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
    }
}
