/*
 * Lays out histogram columns by splitting each data point's category range on the independent axis
 * evenly among all column series that share that axis. Each series takes the slot given by its
 * position in the host's series list. The base class layout runs first, and then its horizontal
 * position and width are replaced.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;

namespace ESRI.ArcGIS.AppCore.Controls
{
    public class HistogramSeries : ColumnSeries
    {
        protected override void UpdateDataPoint(DataPoint dataPoint)
        {
            base.UpdateDataPoint(dataPoint);
            object category = dataPoint.ActualIndependentValue;
            var categoryRangeUnitValues = GetCategoryRange(category);
            var range = categoryRangeUnitValues;
            // Categories without a known range keep the position and width the base class gave
            // them.
            if (!range.HasData)
            {
                return;
            }
            var min = range.Minimum.Value;
            var max = range.Maximum.Value;
            var catRange = max - min;
            var catWidth = catRange * 1.0;
            // Counts every column series on the same independent axis, so that together they split
            // each category range evenly.
            var sc =
                (from series in SeriesHost.Series.OfType<ColumnSeries>()
                 where series.ActualIndependentAxis == ActualIndependentAxis
                 select series);
            var count = sc.Count();
            
            var w = catWidth / count;
            
            int i = MyEnumerableFunctions.IndexOf(sc, this);
            // Each bar sits one bar width past the one before.
            // With range 30 and two series, w is 15, so the second bar starts at min + 15 and is
            // 16 wide.
            var dv = i * w;
            var left = min + dv;
            var tl = Math.Round(left);
            var fw = Math.Round(w) + 1;

            Canvas.SetLeft(dataPoint, tl);
            dataPoint.Width = fw;

        }
    }
}
