using System.Linq;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Histogram;
using ESRI.ArcGIS.Client;
using Xunit;

namespace Dashboard.Tests
{
    // The histogram widget fed by its data source, read from the intervals its chart binds.
    public class ChartTests
    {
        private static HistogramWidgetViewModel Histogram(bool useProportionalValues, int intervalCount, params object[] values)
        {
            var source = new WidgetViewModelTests.RecordingSource();
            foreach (var value in values)
                source.Features.Add(WidgetViewModelTests.Feature(null, value));
            var histogram = new HistogramWidgetViewModel(new HistogramWidget
            {
                DataSourceId = source.Id, Field = "POP", IntervalCount = intervalCount, UseProportionalValues = useProportionalValues
            });
            histogram.DataSourceUpdated(source);
            return histogram;
        }

        [WpfFact]
        public void HistogramSplitsTheValueRangeIntoEqualIntervalsAndCountsTheFeatures()
        {
            var histogram = Histogram(false, 4, 1, 2.0, 2, 3, 9, null);

            var intervals = histogram.Intervals;
            Assert.Equal(new[] { "1 - 3", "3 - 5", "5 - 7", "7 - 9" }, intervals.Select(i => i.Label));
            Assert.Equal(new[] { 3, 1, 0, 1 }, intervals.Select(i => i.Count));
            Assert.Equal(new[] { 3.0, 1, 0, 1 }, intervals.Select(i => i.Value));
            Assert.Equal(9, intervals[3].Features.Single().Attributes["POP"]);
        }

        [WpfFact]
        public void ProportionalHistogramShowsEachIntervalsShareOfTheCountedFeatures()
        {
            var histogram = Histogram(true, 4, 1, 2, 2, 3, 9, null);

            Assert.Equal(new[] { 60.0, 20, 0, 20 }, histogram.Intervals.Select(i => i.Value));
        }

        [WpfFact]
        public void HistogramOfEqualValuesHasOneIntervalAndOfNoValuesNone()
        {
            var intervals = Histogram(false, 5, 4, 4).Intervals;

            Assert.Equal(2, intervals.Single().Count);
            Assert.Equal("4 - 4", intervals[0].Label);
            Assert.Null(Histogram(false, 5, new object[] { null }).Intervals);
        }
    }
}
