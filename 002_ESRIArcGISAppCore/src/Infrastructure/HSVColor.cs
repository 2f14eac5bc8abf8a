/*
 * Converts between an HSV triple stored as whole numbers (hue in degrees, saturation and value as
 * percentages) and a WPF Color. ToColor scales the fields to 0–1, splits the hue circle into six
 * 60-degree sectors and builds each channel from the value and three intermediate products.
 * FromColor goes the other way: value comes from the largest channel, saturation from the spread
 * between the largest and smallest channels, and hue from which channel is largest. Both
 * directions round to whole units at the end, and TolerantEquals is the shared comparison for the
 * hue wrap and the channel tests.
 */
using System;
using System.Windows.Media;

namespace ESRI.ArcGIS.AppCore.Infrastructure
{
    // Sources: http://en.wikipedia.org/wiki/HSL_and_HSV
    //          http://msdn.microsoft.com/en-us/library/aa926181.aspx

    internal class HSVColor
    {
        /// <summary>
        /// Upper bounds used as divisors to normalize each stored field to the 0–1 range, and as
        /// multipliers to scale results back.
        /// </summary>
        public const short maxHue = 360;
        public const byte maxSaturation = 100;
        public const byte maxValue = 100;

        /// <value>Angle from 0 to 360</value>
        public short Hue { get; set; }
        /// <value>Percentage from 0 to 100</value>
        public byte Saturation { get; set; }
        /// <value>Percentage from 0 to 100</value>
        public byte Value { get; set; }

        /// <summary>
        /// Treats two doubles as equal when they differ by at most 0.0001, so values produced by
        /// division still compare equal despite rounding error.
        /// </summary>
        private bool TolerantEquals(double first, double second)
        {
            double delta = 0.0001;
            if (first == second)
                return true;

            if ((first >= (second - delta)) &&
                (first <= (second + delta)))
                return true;

            return false;
        }

        public Color ToColor(byte alpha)
        {
            // With no saturation the color is a gray: every channel is Value scaled to 0–255. For
            // example, Value 50 gives 127.5, which Math.Round (round-half-to-even) turns into 128.
            if (Saturation == 0)
            {
                byte value = Convert.ToByte(Math.Round((Value / (double)maxValue) * 255d));
                return new Color() { A = alpha, R = value, G = value, B = value };
            }
            else
            {
                double red = 0d, green = 0d, blue = 0d;
                double hue = Hue / (double)maxHue;
                double saturation = Saturation / (double)maxSaturation;
                double value = Value / (double)maxValue;

                // A hue of 360 degrees is the same as 0. Without this wrap, hue*6 would be 6, no
                // sector case would match, and all channels would stay 0.
                if (TolerantEquals(hue, 1d))
                {
                    hue = 0d;
                }
                hue *= 6d;

                // Example: Hue 90, Saturation 100, Value 100 gives hue 1.5, which is sector 1 with
                // fraction 0.5. Then temp1 is 0 and temp2 and temp3 are both 0.5, so case 1 yields
                // R 128, G 255, B 0.
                long whole_part_hue = (long)hue;
                double decimal_part_hue = hue - whole_part_hue;
                double temp1 = value * (1d - saturation);
                double temp2 = value * (1d - saturation * decimal_part_hue);
                double temp3 = value * (1d - saturation * (1 - decimal_part_hue));

                switch (whole_part_hue)
                {
                    case 0:
                        red = value;
                        green = temp3;
                        blue = temp1;
                        break;
                    case 1:
                        red = temp2;
                        green = value;
                        blue = temp1;
                        break;
                    case 2:
                        red = temp1;
                        green = value;
                        blue = temp3;
                        break;
                    case 3:
                        red = temp1;
                        green = temp2;
                        blue = value;
                        break;
                    case 4:
                        red = temp3;
                        green = temp1;
                        blue = value;
                        break;
                    case 5:
                        red = value;
                        green = temp1;
                        blue = temp2;
                        break;
                }
                return new Color() { A = alpha, R = Convert.ToByte(Math.Round(red * 255d)), G = Convert.ToByte(Math.Round(green * 255d)), B = Convert.ToByte(Math.Round(blue * 255d)) };
            }
        }

        public void FromColor(Color color)
        {
            double red = color.R / 255d;
            double green = color.G / 255d;
            double blue = color.B / 255d;

            double max = Math.Max(red, green);
            max = Math.Max(max, blue);
            double min = Math.Min(red, green);
            min = Math.Min(min, blue);
            double delta = max - min;

            double hue = 0;
            double saturation = 0;
            double value = 0;

            value = max;

            if (max != 0)
            {
                saturation = delta / max;
            }
            else
            {
                saturation = 0;
            }
            // Grays, which have no spread between channels, have no defined hue. They get the
            // sentinel -1, which ends up stored as Hue -1.
            if (TolerantEquals(saturation, 0d))
            {
                hue = -1;
            }
            else
            {
                // The offset 0, 2 or 4 picks the sector of the largest channel. The signed ratio
                // of the other two channels then places the color within one sector of it before
                // the result is scaled by 60 degrees.
                if (TolerantEquals(red, max))
                {
                    hue = (green - blue) / delta;
                }
                else if (TolerantEquals(green, max))
                {
                    hue = 2 + (blue - red) / delta;
                }
                else if (TolerantEquals(blue, max))
                {
                    hue = 4 + (red - green) / delta;
                }
                hue *= 60;
                // A negative result comes from red being largest with blue above green; for
                // example, -30 becomes 330.
                if (hue < 0)
                {
                    hue += maxHue;
                }
            }

            Hue = (short)Math.Round(hue);
            Saturation = (byte)Math.Round(saturation * maxSaturation);
            Value = (byte)Math.Round(value * maxValue);
        }
    }
}
