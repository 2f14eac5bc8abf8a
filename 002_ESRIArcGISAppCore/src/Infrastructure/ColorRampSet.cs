using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;

namespace ESRI.ArcGIS.AppCore.Infrastructure
{
    public enum ColorRampSetKey
    {
        Visual8Classes,
        Continuous
    }

    // The colour ramps charts offer, by kind: eight distinct colours to tell classes apart, or
    // light-to-dark runs of one hue. Kept once loaded, until signing out unloads them.
    public class ColorRampSet
    {
        private static Dictionary<ColorRampSetKey, ColorRampSet> _sets;

        public List<ColorRamp> ColorRamps { get; private set; }

        public static bool AreColorRampSetsLoaded
        {
            get { return _sets != null; }
        }

        // Null until the sets are loaded.
        public static ColorRampSet GetDefaultColorRampSet(ColorRampSetKey key)
        {
            ColorRampSet set = null;
            if (_sets != null)
                _sets.TryGetValue(key, out set);
            return set;
        }

        // Completes after the caller returns (on its dispatcher): the pie chart dialog starts the load in its
        // constructor and reads its preview, set up later in that constructor, once the load completes.
        public static async Task LoadColorRampSets()
        {
            await Task.Yield();
            _sets = new Dictionary<ColorRampSetKey, ColorRampSet>
            {
                {
                    ColorRampSetKey.Visual8Classes, Create(
                        "#4F81BD #C0504D #9BBB59 #8064A2 #4BACC6 #F79646 #2C4D75 #772C2A",
                        "#1B9E77 #D95F02 #7570B3 #E7298A #66A61E #E6AB02 #A6761D #666666")
                },
                {
                    ColorRampSetKey.Continuous, Create(
                        "#DEEBF7 #9ECAE1 #6BAED6 #3182BD #08519C",
                        "#FEE6CE #FDAE6B #FD8D3C #E6550D #A63603")
                },
            };
        }

        public static void UnloadColorRampSets()
        {
            _sets = null;
        }

        private static ColorRampSet Create(params string[] ramps)
        {
            return new ColorRampSet
            {
                ColorRamps = ramps.Select(ramp => new ColorRamp
                {
                    Colors = ramp.Split(' ').Select(c => (Color)ColorConverter.ConvertFromString(c)).ToList(),
                }).ToList(),
            };
        }
    }
}
