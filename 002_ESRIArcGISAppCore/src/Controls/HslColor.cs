/*
 * Converts a WPF Color to hue, saturation and lightness and back again, carrying alpha through
 * unchanged. Lighten and Darken return adjusted copies and leave the original as it was.
 */
using System;
using System.Windows.Media;

namespace ESRI.ArcGIS.AppCore.Controls
{
    // A colour as hue (degrees), saturation and lightness (0 to 1).
    internal struct HslColor
    {
        public double H;
        public double S;
        public double L;
        public byte A;

        public static HslColor FromColor(Color color)
        {
            double r = color.R / 255d, g = color.G / 255d, b = color.B / 255d;
            double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b));
            double delta = max - min;
            var hsl = new HslColor { L = (max + min) / 2, A = color.A };
            // For greys, S and H stay 0. E.g. (128,128,128) gives L of about 0.502.
            if (delta == 0)
                return hsl;
            hsl.S = delta / (1 - Math.Abs(2 * hsl.L - 1));
            double h = max == r ? (g - b) / delta % 6 : max == g ? (b - r) / delta + 2 : (r - g) / delta + 4;
            hsl.H = (h * 60 + 360) % 360;
            return hsl;
        }

        // Moves lightness the given percent of the way to white.
        public HslColor Lighten(double percent)
        {
            var result = this;
            // L 0.4 lightened by 50 gives 0.4 + 0.6*0.5 = 0.7. Percent above 100 can push L past
            // 1, which ToColor clamps.
            result.L = L + (1 - L) * percent / 100;
            return result;
        }

        // Moves lightness the given percent of the way to black.
        public HslColor Darken(double percent)
        {
            var result = this;
            // L 0.4 darkened by 50 gives 0.2.
            result.L = L * (1 - percent / 100);
            return result;
        }

        public Color ToColor()
        {
            // Only L is clamped here. H picks one of six 60-degree sectors below, and anything not
            // under 300 falls into the last.
            double l = Math.Min(1, Math.Max(0, L));
            double c = (1 - Math.Abs(2 * l - 1)) * S;
            double x = c * (1 - Math.Abs(H / 60 % 2 - 1));
            double m = l - c / 2;
            double r, g, b;
            if (H < 60) { r = c; g = x; b = 0; }
            else if (H < 120) { r = x; g = c; b = 0; }
            else if (H < 180) { r = 0; g = c; b = x; }
            else if (H < 240) { r = 0; g = x; b = c; }
            else if (H < 300) { r = x; g = 0; b = c; }
            else { r = c; g = 0; b = x; }
            return Color.FromArgb(A, ToByte(r + m), ToByte(g + m), ToByte(b + m));
        }

        private static byte ToByte(double value)
        {
            // Clamps to 0..1 before scaling, e.g. 0.502 gives 128.
            return (byte)Math.Round(Math.Min(1, Math.Max(0, value)) * 255);
        }
    }
}
