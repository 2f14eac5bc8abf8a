// Stand-in for the WPF charting toolkit: charts, series, data points and axes that hold their
// values and draw nothing.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace System.Windows.Controls.DataVisualization
{
    public struct Range<T> where T : struct
    {
        public Range(T minimum, T maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        /// <summary>
        /// In this stub an empty range, made by the default constructor, gives null here. The
        /// toolkit's Range throws InvalidOperationException when the Minimum or Maximum of an empty
        /// range is read.
        /// </summary>
        public T? Minimum { get; }
        public T? Maximum { get; }
        public bool HasData => Minimum.HasValue;
    }
}

namespace System.Windows.Controls.DataVisualization.Charting
{
    [ContentProperty("Series")]
    public class Chart : Control
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Chart));

        public Chart()
        {
            Series.CollectionChanged += Children_CollectionChanged;
            Axes.CollectionChanged += Children_CollectionChanged;
        }

        public object Title { get => GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ObservableCollection<Series> Series { get; } = new ObservableCollection<Series>();
        public ObservableCollection<Axis> Axes { get; } = new ObservableCollection<Axis>();

        protected override IEnumerator LogicalChildren => Series.Cast<object>().Concat(Axes).GetEnumerator();

        // Series and axes join the logical tree so that their bindings see the chart's DataContext.
        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (FrameworkElement child in e.OldItems ?? new FrameworkElement[0])
            {
                RemoveLogicalChild(child);
                if (child is Series series)
                    series.SeriesHost = null;
                else
                    ((Axis)child).Host = null;
            }
            foreach (FrameworkElement child in e.NewItems ?? new FrameworkElement[0])
            {
                AddLogicalChild(child);
                if (child is Series series)
                    series.SeriesHost = this;
                else
                    ((Axis)child).Host = this;
            }
        }
    }

    public abstract class Series : Control
    {
        private Chart _seriesHost;

        public Chart SeriesHost
        {
            get => _seriesHost;
            internal set
            {
                _seriesHost = value;
                OnSeriesHostChanged();
            }
        }

        protected virtual void OnSeriesHostChanged() { }
    }

    public class DataPointSeries : Series
    {
        /// <summary>
        /// In this stub the points are rebuilt only when ItemsSource itself is replaced, so items
        /// added to or removed from an observable collection go unseen. The toolkit's series
        /// follows INotifyCollectionChanged on its ItemsSource.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DataPointSeries),
            new PropertyMetadata((d, e) => ((DataPointSeries)d).Refresh()));
        public static readonly DependencyProperty DataPointStyleProperty = DependencyProperty.Register("DataPointStyle", typeof(Style), typeof(DataPointSeries),
            new PropertyMetadata((d, e) => ((DataPointSeries)d).Refresh()));

        private readonly List<DataPoint> _dataPoints = new List<DataPoint>();

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public Style DataPointStyle { get => (Style)GetValue(DataPointStyleProperty); set => SetValue(DataPointStyleProperty, value); }
        private Binding IndependentValueBinding { get; set; }
        private Binding DependentValueBinding { get; set; }
        public string IndependentValuePath { get => IndependentValueBinding?.Path.Path; set => IndependentValueBinding = new Binding(value); }
        public string DependentValuePath { get => DependentValueBinding?.Path.Path; set => DependentValueBinding = new Binding(value); }

        internal IEnumerable<DataPoint> DataPoints => _dataPoints;

        protected virtual void UpdateDataPoint(DataPoint dataPoint) { }

        protected override void OnSeriesHostChanged() => Refresh();

        // One data point per item in the data point style, its values read through the value
        // bindings; points are updated once the series is in a chart.
        private void Refresh()
        {
            _dataPoints.Clear();
            foreach (object item in ItemsSource ?? new object[0])
            {
                var dataPoint = new DataPoint { DataContext = item, Style = DataPointStyle };
                Bind(dataPoint, DataPoint.IndependentValueProperty, IndependentValueBinding, item);
                Bind(dataPoint, DataPoint.DependentValueProperty, DependentValueBinding, item);
                _dataPoints.Add(dataPoint);
            }
            if (SeriesHost != null)
                _dataPoints.ForEach(UpdateDataPoint);
        }

        private static void Bind(DataPoint dataPoint, DependencyProperty property, Binding binding, object item)
        {
            if (binding != null)
                BindingOperations.SetBinding(dataPoint, property, new Binding { Path = binding.Path, Converter = binding.Converter, Source = item });
        }
    }

    public class ColumnSeries : DataPointSeries
    {
        public Axis ActualIndependentAxis => SeriesHost?.Axes.FirstOrDefault(a => a.Orientation == AxisOrientation.X);

        // Each distinct independent value gets an equal slot of the series' laid-out width; a
        // series that has not been laid out has no ranges.
        protected Range<double> GetCategoryRange(object category)
        {
            var categories = DataPoints.Select(p => p.ActualIndependentValue).Distinct().ToList();
            int index = categories.IndexOf(category);
            if (index < 0 || ActualWidth <= 0)
                return new Range<double>();
            double width = ActualWidth / categories.Count;
            return new Range<double>(index * width, (index + 1) * width);
        }
    }

    public class PieSeries : DataPointSeries
    {
    }

    public class DataPoint : Control
    {
        public static readonly DependencyProperty IndependentValueProperty = DependencyProperty.Register("IndependentValue", typeof(object), typeof(DataPoint));
        public static readonly DependencyProperty DependentValueProperty = DependencyProperty.Register("DependentValue", typeof(object), typeof(DataPoint));

        public object IndependentValue { get => GetValue(IndependentValueProperty); set => SetValue(IndependentValueProperty, value); }
        public object DependentValue { get => GetValue(DependentValueProperty); set => SetValue(DependentValueProperty, value); }
        public object ActualIndependentValue => IndependentValue;
    }

    public enum AxisOrientation { None, X, Y }

    public abstract class Axis : Control
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(AxisOrientation), typeof(Axis));

        public AxisOrientation Orientation { get => (AxisOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }

        internal Chart Host { get; set; }
    }

    public class LinearAxis : Axis
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double?), typeof(LinearAxis));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double?), typeof(LinearAxis));

        public double? Minimum { get => (double?)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double? Maximum { get => (double?)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }

        // A 1, 2 or 5 times a power of ten step that gives about one tick per 50 units of the
        // axis length over the range of the chart's values.
        protected virtual double CalculateActualInterval(Size availableSize)
        {
            var values = (Host?.Series.OfType<DataPointSeries>() ?? Enumerable.Empty<DataPointSeries>())
                .SelectMany(s => s.DataPoints).Select(p => p.DependentValue as IConvertible)
                .Where(v => v != null && v.GetTypeCode() >= TypeCode.SByte && v.GetTypeCode() <= TypeCode.Decimal).Select(v => v.ToDouble(null)).ToList();
            double range = (Maximum ?? (values.Count > 0 ? values.Max() : 0)) - (Minimum ?? (values.Count > 0 ? values.Min() : 0));
            double length = Orientation == AxisOrientation.X ? availableSize.Width : availableSize.Height;
            double ticks = length > 0 && !double.IsInfinity(length) ? Math.Max(1, Math.Floor(length / 50)) : 1;
            if (range <= 0)
                return 1;

            double raw = range / ticks;
            double power = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            foreach (double step in new[] { 1, 2, 5 })
            {
                if (raw <= step * power)
                    return step * power;
            }
            return 10 * power;
        }
    }
}
