/*
 * Draws a linear gauge whose template holds both a horizontal and a vertical bar, and keeps both
 * bars current whatever Orientation says. Value becomes a 0–1 fraction of the MinTarget–MaxTarget
 * range that drives two scale animations. Threshold is turned into a pixel offset along the width
 * or height of each gray track. Property-change callbacks route into UpdateIndicator, while layout
 * (ArrangeOverride, track SizeChanged, render-size changes) routes into label placement, threshold
 * placement and the collision check. All of this works on template parts captured in
 * OnApplyTemplate, so nothing is drawn until the template has been applied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ESRI.ArcGIS.AppCore.Controls;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Gauge.Controls
{
    class Gauge : Control
    {
        #region Fields
        public static readonly DependencyProperty TextBrushProperty = DependencyProperty.Register(
            "TextBrush", typeof (Brush), typeof (Gauge), new PropertyMetadata(
                new SolidColorBrush(Colors.Black)));
        /// <summary>
        /// Despite the name, this holds a GaugeStyle rather than the WPF Orientation enum. It
        /// defaults to Horizontal.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof (GaugeStyle), typeof (Gauge), new PropertyMetadata(
                GaugeStyle.Horizontal, OnOrientationPropertyChanged));
        /// <summary>
        /// MinTarget and MaxTarget bound the scale that both Value and a non-percent Threshold are
        /// measured against. Both default to 0, and while MaxTarget is not greater than MinTarget
        /// every computed fraction falls back to 0.
        /// </summary>
        public static readonly DependencyProperty MinTargetProperty = DependencyProperty.Register(
            "MinTarget", typeof(double), typeof(Gauge), new PropertyMetadata(
                0.0, OnMinTargetPropertyChanged));
        public static readonly DependencyProperty MaxTargetProperty = DependencyProperty.Register(
            "MaxTarget", typeof(double), typeof(Gauge), new PropertyMetadata(
                0.0, OnMaxTargetPropertyChanged));
        /// <summary>
        /// ValueLabel is copied as-is into both bar text blocks; this control never formats Value
        /// into text itself.
        /// </summary>
        public static readonly DependencyProperty ValueLabelProperty = DependencyProperty.Register(
            "ValueLabel", typeof (string), typeof (Gauge), new PropertyMetadata(
                null, ValueLabelPropertyChanged));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof (double), typeof (Gauge), new PropertyMetadata(
                0.0, OnValuePropertyChanged));
        public static readonly DependencyProperty ValueLabelStyleProperty = DependencyProperty.Register(
            "ValueLabelStyle", typeof (GaugeValueLabelStyle), typeof (Gauge), new PropertyMetadata(
                GaugeValueLabelStyle.Percentage, OnValueLabelStylePropertyChanged));
        public static readonly DependencyProperty HasThresholdProperty = DependencyProperty.Register(
            "HasThreshold", typeof (bool), typeof (Gauge), new PropertyMetadata(
                false, HasThresholdPropertyChanged));
        /// <summary>
        /// When this is true, Threshold is read as a percent (0–100) of the track length instead of
        /// a value on the MinTarget–MaxTarget scale.
        /// </summary>
        public static readonly DependencyProperty IsThresholdInPercentProperty = DependencyProperty.Register(
            "IsThresholdInPercent", typeof(bool), typeof(Gauge), new PropertyMetadata(
                false, IsThresholdInPercentPropertyChanged));
        public static readonly DependencyProperty ThresholdProperty = DependencyProperty.Register(
            "Threshold", typeof (double), typeof (Gauge), new PropertyMetadata(
                0.0, ThresholdPropertyChanged));
        public static readonly DependencyProperty ShowLabelsProperty = DependencyProperty.Register(
            "ShowLabels", typeof (bool), typeof (Gauge), new PropertyMetadata(
                false));

        /// <summary>
        /// These template parts are looked up by name in OnApplyTemplate. They stay null before
        /// that, and also when the template lacks the named element.
        /// </summary>
        private OutlinedTextBlock _horizontalTextBlock;
        private OutlinedTextBlock _verticalTextBlock;
        /// <summary>
        /// Each storyboard is paired with the animation inside it; UpdateIndicator rewrites the
        /// animation's From and To and then restarts that storyboard.
        /// </summary>
        private Storyboard _horizontalScaleStoryboard;
        private DoubleAnimation _horizontalScaleAnimation;
        private Storyboard _verticalScaleStoryboard;
        private DoubleAnimation _verticalScaleAnimation;
        /// <summary>
        /// The translate transforms move the threshold marker along each bar, and the two gray
        /// borders supply the track length used to turn a threshold into pixels.
        /// </summary>
        private TranslateTransform _thresholdHorizontalTranslateTransform;
        private Border _horizontalGrayBorder;
        private Border _verticalGrayBorder;
        private TranslateTransform _thresholdVerticalTranslateTransform;
        private TextBlock _horizontalMinValueLabel;
        private TextBlock _horizontalMaxValueLabel;
        private TextBlock _verticalMinValueLabel;
        private TextBlock _verticalMaxValueLabel;
        /// <summary>
        /// The threshold value labels and their transforms are shifted so that each label stays
        /// centered on its marker.
        /// </summary>
        private Grid _horizontalThresholdValueLabel;
        private TranslateTransform _horizontalThresholdValueTransform;
        private Grid _verticalThresholdValueLabel;
        private TranslateTransform _verticalThresholdValueTransform;
        #endregion Fields

        public Gauge()
        {
            // Makes the theme style keyed on Gauge supply the template that the named parts come
            // from.
            DefaultStyleKey = typeof (Gauge);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Parts are fetched with "as", so a missing or differently typed part yields null
            // instead of throwing an exception.
            _horizontalTextBlock = GetTemplateChild("HorizontalText") as OutlinedTextBlock;
            _verticalTextBlock = GetTemplateChild("VerticalText") as OutlinedTextBlock;
            _horizontalScaleAnimation = GetTemplateChild("HorizontalScaleAnimation") as DoubleAnimation;
            _horizontalScaleStoryboard = GetTemplateChild("HorizontalScaleStoryboard") as Storyboard;
            _verticalScaleAnimation = GetTemplateChild("VerticalScaleAnimation") as DoubleAnimation;
            _verticalScaleStoryboard = GetTemplateChild("VerticalScaleStoryboard") as Storyboard;
            _thresholdHorizontalTranslateTransform = GetTemplateChild("ThresholdHorizontalTranslateTransform") as TranslateTransform;
            _horizontalGrayBorder = GetTemplateChild("HorizontalGrayBorder") as Border;
            _verticalGrayBorder = GetTemplateChild("VerticalGrayBorder") as Border;
            _thresholdVerticalTranslateTransform = GetTemplateChild("ThresholdVerticalTranslateTransform") as TranslateTransform;
            _horizontalMaxValueLabel = GetTemplateChild("HorizontalMaxValueLabel") as TextBlock;
            _horizontalMinValueLabel = GetTemplateChild("HorizontalMinValueLabel") as TextBlock;
            _verticalMaxValueLabel = GetTemplateChild("VerticalMaxValueLabel") as TextBlock;
            _verticalMinValueLabel = GetTemplateChild("VerticalMinValueLabel") as TextBlock;
            _horizontalThresholdValueLabel = GetTemplateChild("HorizontalThresholdValueLabel") as Grid;
            _horizontalThresholdValueTransform = GetTemplateChild("HoizontalThresholdValueLabelTranslateTransform") as TranslateTransform;
            _verticalThresholdValueLabel = GetTemplateChild("VerticalThresholdValueLabel") as Grid;
            _verticalThresholdValueTransform = GetTemplateChild("VerticalThresholdValueLabelTranslateTransform") as TranslateTransform;

            // Pushes the current Value into the newly found animations right away, because any
            // callbacks that fired before the template existed returned early without drawing.
            UpdateIndicator(true);

            // A resize of either gray track calls back into UpdateIndicator through
            // Gauge_SizeChanged.
            if (_verticalGrayBorder != null)
            {
                _verticalGrayBorder.SizeChanged += Gauge_SizeChanged;
            }
            if (_horizontalGrayBorder != null)
            {
                _horizontalGrayBorder.SizeChanged += Gauge_SizeChanged;
            }
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Labels and the threshold are placed after the base arrange because their math reads
            // ActualWidth and ActualHeight, which are only current once the parts have been laid
            // out.
            Size result = base.ArrangeOverride(arrangeBounds);
            SetLabelPositions();
            SetThresholdPosition();
            return result;
        }

        void Gauge_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateIndicator(true);
        }

        public Brush TextBrush
        {
            get { return (Brush) GetValue(TextBrushProperty); }
            set { SetValue(TextBrushProperty, value); }
        }

        public GaugeStyle Orientation
        {
            get { return (GaugeStyle) GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// UpdateLayout forces a synchronous layout pass first, so that sizes read while refreshing
        /// reflect the layout after the change.
        /// </summary>
        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = d as Gauge;

            gauge.UpdateLayout();
            gauge.UpdateIndicator(true);
        }

        public double MinTarget
        {
            get { return (double) GetValue(MinTargetProperty); }
            set { SetValue(MinTargetProperty, value); }
        }

        private static void OnMinTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = d as Gauge;

            gauge.UpdateIndicator(true);
        }

        public double MaxTarget
        {
            get { return (double) GetValue(MaxTargetProperty); }
            set { SetValue(MaxTargetProperty, value); }
        }

        private static void OnMaxTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = d as Gauge;

            gauge.UpdateIndicator(true);
        }

        public string ValueLabel
        {
            get { return (string) GetValue(ValueLabelProperty); }
            set { SetValue(ValueLabelProperty, value); }
        }

        public static void ValueLabelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = d as Gauge;

            gauge.UpdateIndicator(false);
        }

        public double Value
        {
            get { return (double) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = d as Gauge;

            gauge.UpdateIndicator(false);
        }

        public GaugeValueLabelStyle ValueLabelStyle
        {
            get { return (GaugeValueLabelStyle) GetValue(ValueLabelStyleProperty); }
            set { SetValue(ValueLabelStyleProperty, value); }
        }

        private static void OnValueLabelStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = d as Gauge;

            gauge.UpdateIndicator(true);
        }

        public bool HasThreshold
        {
            get { return (bool) GetValue(HasThresholdProperty); }
            set { SetValue(HasThresholdProperty, value); }
        }

        public static void HasThresholdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = d as Gauge;

            gauge.UpdateIndicator(true);
        }

        public bool IsThresholdInPercent
        {
            get { return (bool) GetValue(IsThresholdInPercentProperty); }
            set { SetValue(IsThresholdInPercentProperty, value); }
        }

        public static void IsThresholdInPercentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = d as Gauge;

            gauge.UpdateIndicator(true);
        }

        public double Threshold
        {
            get { return (double) GetValue(ThresholdProperty); }
            set { SetValue(ThresholdProperty, value); }
        }

        /// <summary>
        /// Threshold changes also call SetThresholdPosition directly, because UpdateIndicator only
        /// moves the bar fill and not the threshold marker or its label.
        /// </summary>
        public static void ThresholdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = d as Gauge;

            gauge.UpdateIndicator(true);
            gauge.SetThresholdPosition();
        }

        public bool ShowLabels
        {
            get { return (bool) GetValue(ShowLabelsProperty); }
            set { SetValue(ShowLabelsProperty, value); }
        }

        /// <summary>
        /// Computes the fill fraction and animates both bars to it. For example, with MinTarget 0
        /// and MaxTarget 200, a Value of 50 gives 50/200 = 0.25, a Value of 250 gives 1.25 which is
        /// clamped to 1, and a Value of −20 is clamped to 0. A NaN Value leaves the bars where they
        /// are.
        /// </summary>
        private void UpdateIndicator(bool positionMinMaxLabels = true)
        {
            if (_horizontalTextBlock == null || _verticalTextBlock == null || double.IsNaN(Value))
            {
                return;
            }
            
            // A span of zero or less (MaxTarget ≤ MinTarget) yields 0 instead of dividing by zero
            // or by a negative span.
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

            _horizontalTextBlock.Text = _verticalTextBlock.Text = ValueLabel;


            // The previous target becomes the new start. The storyboard is stopped before From and
            // To are rewritten, then begun again. When the target is unchanged nothing restarts,
            // so repeated updates with the same fraction do not replay the animation.
            var from = _horizontalScaleAnimation.To.Value;
            var to = pct;
            
            if (from != to)
            {
                _horizontalScaleStoryboard.Stop();
                _horizontalScaleAnimation.From = from;
                _horizontalScaleAnimation.To = to;
                _horizontalScaleStoryboard.Begin();
            }
            
            // The vertical bar runs the same check against its own last target, using the same
            // fraction.
            from = _verticalScaleAnimation.To.Value;

            if (from != to)
            {
                _verticalScaleStoryboard.Stop();
                _verticalScaleAnimation.From = from;
                _verticalScaleAnimation.To = to;
                _verticalScaleStoryboard.Begin();
            }
        }

        /// <summary>
        /// Pulls each end label outward by half its own size using a negative margin, so the label
        /// is centered on the end of the track. For example, a 30-pixel-wide min label gets Left =
        /// −15. Vertical labels use their height instead, on Bottom for min and Top for max. Each
        /// margin is replaced whole, so any other sides become 0.
        /// </summary>
        private void SetLabelPositions()
        {
            if (_horizontalMinValueLabel != null)
            {
                _horizontalMinValueLabel.Margin = new Thickness
                {
                    Left = _horizontalMinValueLabel.ActualWidth / 2 * -1
                };
            }
            if (_horizontalMaxValueLabel != null)
            {
                _horizontalMaxValueLabel.Margin = new Thickness
                {
                    Right = _horizontalMaxValueLabel.ActualWidth / 2* -1
                };
            }

            if (_verticalMinValueLabel != null)
            {
                _verticalMinValueLabel.Margin = new Thickness
                {
                    Bottom = _verticalMinValueLabel.ActualHeight / 2 * -1
                };
            }
            if (_verticalMaxValueLabel != null)
            {

                _verticalMaxValueLabel.Margin = new Thickness
                {
                    Top = _verticalMaxValueLabel.ActualHeight / 2 * -1
                };
            }
        }

        /// <summary>
        /// Converts Threshold to a pixel offset along each track, clamps it to between 0 and the
        /// track length, and moves the marker and its value label there. In percent mode, a
        /// 300-wide track with Threshold 40 gives 300/100 × 40 = 120. In scale mode, with MinTarget
        /// 0, MaxTarget 200 and Threshold 150, the same track gives 0.75 × 300 = 225.
        /// </summary>
        private void SetThresholdPosition()
        {
            // Nothing moves until both gray tracks have been found in the template, since each
            // axis measures against its own track.
            if (_horizontalGrayBorder == null || _verticalGrayBorder == null)
            {
                return;
            }

            var pos = 0.0;

            if (IsThresholdInPercent)
            {
                pos = _horizontalGrayBorder.ActualWidth/100 * Threshold;
            }
            else
            {
                pos = ((MaxTarget - MinTarget) > 0
                    ? (Threshold - MinTarget) / (MaxTarget - MinTarget) * _horizontalGrayBorder.ActualWidth
                    : 0);
            }

            if (pos < 0)
            {
                pos = 0;
            }
            if (pos > _horizontalGrayBorder.ActualWidth)
            {
                pos = _horizontalGrayBorder.ActualWidth;
            }

            // The value label is shifted back by half its width so it sits centered over the
            // marker; at pos 120, a 40-wide label starts at X = 100.
            _thresholdHorizontalTranslateTransform.X = pos;
            if (_horizontalThresholdValueTransform != null && _horizontalThresholdValueLabel != null)
            {
                _horizontalThresholdValueTransform.X = pos - _horizontalThresholdValueLabel.ActualWidth/2;
            }
            // The vertical offset is computed afresh from the vertical track's own height rather
            // than reusing the horizontal result.
            pos = 0.0;

            if (IsThresholdInPercent)
            {
                pos = _verticalGrayBorder.ActualHeight / 100 * Threshold;
            }
            else
            {
                pos = ((MaxTarget - MinTarget) > 0
                    ? (Threshold - MinTarget) / (MaxTarget - MinTarget) * _verticalGrayBorder.ActualHeight
                    : 0);
            }

            if (pos < 0)
            {
                pos = 0;
            }
            if (pos > _verticalGrayBorder.ActualHeight)
            {
                pos = _verticalGrayBorder.ActualHeight;
            }

            // Y is negated because WPF's Y axis points down, so a larger offset moves the marker
            // up from the bottom of the vertical track.
            _thresholdVerticalTranslateTransform.Y =  - pos;
            if (_verticalThresholdValueTransform != null && _verticalThresholdValueLabel != null)
            {
                // Adding half the label height centers the label vertically on the marker; at pos
                // 120, a 20-high label gets Y = −110.
                _verticalThresholdValueTransform.Y = -pos + _verticalThresholdValueLabel.ActualHeight / 2;
            }

            // Once the vertical threshold label has moved, it may now overlap an end label, so the
            // overlap test is run again.
            CheckForVerticalLabelCollisions();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // A new render size changes where the labels sit relative to each other, so the
            // overlap test is repeated here.
            CheckForVerticalLabelCollisions();

            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Places the vertical min, max and threshold labels in LayoutRoot coordinates as
        /// rectangles built from each label's top-left corner and actual size. If the threshold
        /// label overlaps either end label it is collapsed; otherwise it is made visible again.
        /// </summary>
        private void CheckForVerticalLabelCollisions()
        {
            var root = GetTemplateChild("LayoutRoot") as Grid;
            var maxTransform = _verticalMaxValueLabel.TransformToVisual(root);
            var maxLabelRect = new Rect(maxTransform.Transform(new Point(0,0)), new Size(_verticalMaxValueLabel.ActualWidth, _verticalMaxValueLabel.ActualHeight));
            var minTransform = _verticalMinValueLabel.TransformToVisual(root);
            var minLabelRect = new Rect(minTransform.Transform(new Point(0,0)), new Size(_verticalMinValueLabel.ActualWidth, _verticalMinValueLabel.ActualHeight));
            var thresholdTransform = _verticalThresholdValueLabel.TransformToAncestor(root);
            var thresholdLabelRect = new Rect(thresholdTransform.Transform(new Point(0, 0)), new Size(_verticalThresholdValueLabel.ActualWidth, _verticalThresholdValueLabel.ActualHeight));

            if (thresholdLabelRect.IntersectsWith(maxLabelRect) || thresholdLabelRect.IntersectsWith(minLabelRect))
            {
                _verticalThresholdValueLabel.Visibility = Visibility.Collapsed;
            }
            else
            {
                _verticalThresholdValueLabel.Visibility = Visibility.Visible;
            }
        }
    }
}
