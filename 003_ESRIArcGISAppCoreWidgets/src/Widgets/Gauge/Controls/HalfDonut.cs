/*
 * Draws a half-donut gauge. Value becomes a 0–1 fraction of the MinTarget–MaxTarget range, which
 * is mapped to a rotation angle and animated. When HasThreshold is set, Threshold becomes a second
 * rotation of 0–180 degrees for the marker. Every property-change callback, as well as
 * OnApplyTemplate, funnels into the single UpdateIndicator method, which does nothing until the
 * text block part exists and Value is a number.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ESRI.ArcGIS.AppCore.Controls;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Gauge.Controls
{
    class HalfDonut : Control
    {
        #region Fields
        /// <summary>
        /// The properties and their defaults match the linear Gauge in this folder, minus
        /// Orientation.
        /// </summary>
        public static readonly DependencyProperty TextBrushProperty = DependencyProperty.Register(
            "TextBrush", typeof(Brush), typeof(HalfDonut), new PropertyMetadata(
                new SolidColorBrush(Colors.Black)));
        public static readonly DependencyProperty MinTargetProperty = DependencyProperty.Register(
            "MinTarget", typeof(double), typeof(HalfDonut), new PropertyMetadata(
                0.0, OnMinTargetPropertyChanged));
        public static readonly DependencyProperty MaxTargetProperty = DependencyProperty.Register(
            "MaxTarget", typeof(double), typeof(HalfDonut), new PropertyMetadata(
                0.0, OnMaxTargetPropertyChanged));
        public static readonly DependencyProperty ValueLabelProperty = DependencyProperty.Register(
            "ValueLabel", typeof(string), typeof(HalfDonut), new PropertyMetadata(
                null, ValueLabelPropertyChanged));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(HalfDonut), new PropertyMetadata(
                0.0, OnValuePropertyChanged));
        public static readonly DependencyProperty ValueLabelStyleProperty = DependencyProperty.Register(
            "ValueLabelStyle", typeof (GaugeValueLabelStyle), typeof(HalfDonut), new PropertyMetadata(
                GaugeValueLabelStyle.Percentage, OnValueLabelStylePropertyChanged));
        public static readonly DependencyProperty HasThresholdProperty = DependencyProperty.Register(
            "HasThreshold", typeof(bool), typeof(HalfDonut), new PropertyMetadata(
                false, HasThresholdPropertyChanged));
        /// <summary>
        /// When this is true, Threshold is taken as 0–100 percent of the arc; otherwise it is a
        /// value on the MinTarget–MaxTarget scale.
        /// </summary>
        public static readonly DependencyProperty IsThresholdInPercentProperty = DependencyProperty.Register(
            "IsThresholdInPercent", typeof(bool), typeof(HalfDonut), new PropertyMetadata(
                false, IsThresholdInPercentPropertyChanged));
        public static readonly DependencyProperty ThresholdProperty = DependencyProperty.Register(
            "Threshold", typeof(double), typeof(HalfDonut), new PropertyMetadata(
                0.0, ThresholdPropertyChanged));
        public static readonly DependencyProperty ShowLabelsProperty = DependencyProperty.Register(
            "ShowLabels", typeof(bool), typeof(HalfDonut), new PropertyMetadata(
                false));

        /// <summary>
        /// These template parts stay null until OnApplyTemplate runs, and also when the template
        /// lacks the named element.
        /// </summary>
        private RotateTransform _rotateTransform;
        private OutlinedTextBlock _textBlock;
        /// <summary>
        /// The storyboard wraps the angle animation; UpdateIndicator rewrites the animation's From
        /// and To and then restarts the storyboard.
        /// </summary>
        private Storyboard _rotateAngleStoryboard;
        private DoubleAnimation _rotateAngleAnimation;
        private RotateTransform _thresholdRotateTransform;
        #endregion Fields

        public HalfDonut()
        {
            // Makes the theme style keyed on HalfDonut supply the template that the named parts
            // come from.
            DefaultStyleKey = typeof (HalfDonut);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _rotateTransform = GetTemplateChild("RotateTransform") as RotateTransform;
            _textBlock = GetTemplateChild("Text") as OutlinedTextBlock;
            _rotateAngleAnimation = GetTemplateChild("RotateAngleAnimation") as DoubleAnimation;
            _rotateAngleStoryboard = GetTemplateChild("RotateAngleStoryboard") as Storyboard;
            _thresholdRotateTransform = GetTemplateChild("ThresholdRotateTransform") as RotateTransform;

            // Applies the current values at once, because callbacks that ran before the text block
            // existed returned early.
            UpdateIndicator();
        }

        public Brush TextBrush
        {
            get { return (Brush) GetValue(TextBrushProperty); }
            set { SetValue(TextBrushProperty, value); }
        }

        public double MinTarget
        {
            get { return (double) GetValue(MinTargetProperty); }
            set { SetValue(MinTargetProperty, value); }
        }

        /// <summary>
        /// As with every other callback in this class, a change triggers the full refresh in
        /// UpdateIndicator, which recomputes both the fill angle and the threshold angle.
        /// </summary>
        private static void OnMinTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var halfDonut = d as HalfDonut;

            halfDonut.UpdateIndicator();
        }

        public double MaxTarget
        {
            get { return (double) GetValue(MaxTargetProperty); }
            set { SetValue(MaxTargetProperty, value); }
        }

        private static void OnMaxTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var halfDonut = d as HalfDonut;

            halfDonut.UpdateIndicator();
        }

        public string ValueLabel
        {
            get { return (string) GetValue(ValueLabelProperty); }
            set { SetValue(ValueLabelProperty, value); }
        }

        public static void ValueLabelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var halfDonut = d as HalfDonut;

            halfDonut.UpdateIndicator();
        }

        public double Value
        {
            get { return (double) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var halfDonut = d as HalfDonut;

            halfDonut.UpdateIndicator();
        }

        public GaugeValueLabelStyle ValueLabelStyle
        {
            get { return (GaugeValueLabelStyle) GetValue(ValueLabelStyleProperty); }
            set { SetValue(ValueLabelStyleProperty, value); }
        }

        private static void OnValueLabelStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var halfDonut = d as HalfDonut;

            halfDonut.UpdateIndicator();
        }

        public bool HasThreshold
        {
            get { return (bool)GetValue(HasThresholdProperty); }
            set { SetValue(HasThresholdProperty, value); }
        }

        public static void HasThresholdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var halfDonut = d as HalfDonut;

            halfDonut.UpdateIndicator();
        }

        public bool IsThresholdInPercent
        {
            get { return (bool) GetValue(IsThresholdInPercentProperty); }
            set { SetValue(IsThresholdInPercentProperty, value); }
        }

        public static void IsThresholdInPercentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var halfDonut = d as HalfDonut;

            halfDonut.UpdateIndicator();
        }

        public double Threshold
        {
            get { return (double) GetValue(ThresholdProperty); }
            set { SetValue(ThresholdProperty, value); }
        }

        public static void ThresholdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var halfDonut = d as HalfDonut;

            halfDonut.UpdateIndicator();
        }

        public bool ShowLabels
        {
            get { return (bool) GetValue(ShowLabelsProperty); }
            set { SetValue(ShowLabelsProperty, value); }
        }

        /// <summary>
        /// With MinTarget 0 and MaxTarget 200, a Value of 50 gives 0.25. Values outside the range
        /// clamp to 0 or 1, and MaxTarget ≤ MinTarget gives 0 rather than a division by zero.
        /// </summary>
        private void UpdateIndicator()
        {
            if (_textBlock == null || double.IsNaN(Value))
            {
                return;
            }

            var pct = ((MaxTarget - MinTarget) > 0
                ? (Value - MinTarget) / (MaxTarget - MinTarget)
                : 0);

            if (pct < 0)
            {
                pct = 0;
            }
            else if (pct > 1)
            {
                pct = 1;
            }

            _textBlock.Text = ValueLabel;

            // The last target becomes the new start. The animation is restarted only when the
            // target changes, and it is stopped before From and To are rewritten.
            var from = _rotateAngleAnimation.To.Value;
            // Maps the fraction onto −180 to 0 degrees: 0 gives −180, 0.25 gives −135, 0.5 gives
            // −90 and 1 gives 0.
            var to = pct * 180 - 180;

            if (from != to)
            {
                _rotateAngleStoryboard.Stop();
                _rotateAngleAnimation.From = from;
                _rotateAngleAnimation.To = to;
                _rotateAngleStoryboard.Begin();
            }


            // The threshold marker is only repositioned while HasThreshold is true; otherwise it
            // keeps whatever angle it last had.
            if (HasThreshold)
            {
                var x = 0.0;

                if (IsThresholdInPercent)
                {
                    // Multiplying by 1.8 maps 0–100 percent onto 0–180 degrees, so 50 percent
                    // gives 90.
                    x = Threshold * 1.8;
                }
                else
                {
                    // In scale mode, MinTarget 0, MaxTarget 200 and Threshold 150 give 0.75 × 180
                    // = 135 degrees. A span of zero or less gives 0.
                    x = ((MaxTarget - MinTarget) > 0
                        ? (Threshold - MinTarget) / (MaxTarget - MinTarget) * 180
                        : 0);
                }
                // Clamping keeps a threshold outside the range at one end of the arc, at 0 or 180
                // degrees.
                if (x < 0)
                {
                    x = 0;
                }
                if (x > 180)
                {
                    x = 180;
                }

                _thresholdRotateTransform.Angle = x;
            }
        }
    }
}
