using System.Linq;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Histogram;
using ESRI.ArcGIS.Client;
using Xunit;

namespace Dashboard.Tests
{
    public class ChartTests
    {
        private static Graphic Feature(object value)
        {
            var feature = new Graphic();
            feature.Attributes["POP"] = value;
            return feature;
        }

        [Fact]
        public void HistogramSplitsTheValueRangeIntoEqualIntervalsAndCountsTheFeatures()
        {
            var features = new[] { Feature(1), Feature(2.0), Feature(2), Feature(3), Feature(9), Feature(null) };

            var intervals = HistogramWidgetViewModel.CreateIntervals(features, "POP", 4, false);

            Assert.Equal(new[] { "1 - 3", "3 - 5", "5 - 7", "7 - 9" }, intervals.Select(i => i.Label));
            Assert.Equal(new[] { 3, 1, 0, 1 }, intervals.Select(i => i.Count));
            Assert.Equal(new[] { 3.0, 1, 0, 1 }, intervals.Select(i => i.Value));
            Assert.Same(features[4], intervals[3].Features.Single());
        }

        [Fact]
        public void ProportionalHistogramShowsEachIntervalsShareOfTheCountedFeatures()
        {
            var features = new[] { Feature(1), Feature(2), Feature(2), Feature(3), Feature(9), Feature(null) };

            var intervals = HistogramWidgetViewModel.CreateIntervals(features, "POP", 4, true);

            Assert.Equal(new[] { 60.0, 20, 0, 20 }, intervals.Select(i => i.Value));
        }

        [Fact]
        public void HistogramOfEqualValuesHasOneIntervalAndOfNoValuesNone()
        {
            var intervals = HistogramWidgetViewModel.CreateIntervals(new[] { Feature(4), Feature(4) }, "POP", 5, false);

            Assert.Equal(2, intervals.Single().Count);
            Assert.Equal("4 - 4", intervals[0].Label);
            Assert.Null(HistogramWidgetViewModel.CreateIntervals(new[] { Feature(null) }, "POP", 5, false));
        }
    }
}
