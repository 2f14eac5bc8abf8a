using System.Collections.Generic;
using System.Windows.Media;

namespace ESRI.ArcGIS.AppCore.Infrastructure
{
    public class ColorRamp
    {
        public List<Color> Colors { get; set; }

        // Saturation (percent) taken off each time the ramp's colours are used again.
        public int SaturationDelta { get; set; }

        // One colour per item: the ramp's colours in order, then again with less saturation.
        public List<Color> CreateUniqueRamp(int count, byte alpha)
        {
            var colors = new List<Color>(count);
            for (int i = 0; i < count; i++)
            {
                var hsv = new HSVColor();
                hsv.FromColor(Colors[i % Colors.Count]);
                var saturation = hsv.Saturation - i / Colors.Count * SaturationDelta;
                hsv.Saturation = (byte)(saturation < 0 ? 0 : saturation);
                colors.Add(hsv.ToColor(alpha));
            }
            return colors;
        }
    }
}
