/*
 * Linear axis for histogram charts whose tick interval is fixed at 1 by default. Setting
 * UseProportionalValues to true restores the interval that the base LinearAxis computes from the
 * available size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;

namespace ESRI.ArcGIS.AppCore.Controls
{
    public class HistogramSeriesLinearAxis : LinearAxis
    {
        public static readonly DependencyProperty UseProportionalValuesProperty =
            DependencyProperty.Register("UseProportionalValues", typeof (bool), typeof (HistogramSeriesLinearAxis),
                new PropertyMetadata(false));

        public bool UseProportionalValues
        {
            get { return (bool) GetValue(UseProportionalValuesProperty); }
            set { SetValue(UseProportionalValuesProperty, value); }
        }

        protected override double CalculateActualInterval(Size availableSize)
        {
            // The base interval is calculated on every call, even when the fixed interval of 1 is
            // returned.
            double base_interval = base.CalculateActualInterval(availableSize);

            if (UseProportionalValues)
            {
                return base_interval;
            }
            return 1.0;
        }
    }
}
