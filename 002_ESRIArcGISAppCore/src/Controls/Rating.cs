using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace ESRI.ArcGIS.AppCore.Controls
{
    /// <summary>
    /// Rating control with horizontal 5 stars.
    /// </summary>
    public class Rating : Control
    {
        private Storyboard _horizontalScaleStoryboard;
        private DoubleAnimation _horizontalScaleAnimation;
        private Border _backgroundBorder;
        private Border _fillBorder;
        private Path _clipper;
        /// <summary>
        /// Score being shown or previewed, in the same units as Target.
        /// </summary>
        private double _rating;

        /// <summary>
        /// Identifies the <see cref="TextBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextBrushProperty =
            DependencyProperty.Register("TextBrush", typeof(Brush), typeof(Rating), new PropertyMetadata(new SolidColorBrush(Colors.Black)));

        /// <summary>
        /// Identifies the <see cref="Target"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(double), typeof(Rating), new PropertyMetadata((double)100, OnTargetPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(Rating), new PropertyMetadata((double)0, OnValuePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="IsReadonly"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadonlyProperty =
            DependencyProperty.Register("IsReadonly", typeof(bool), typeof(Rating), new PropertyMetadata(true));

        /// <summary>
        /// Initializes a new instance of the Rating class.
        /// </summary>
        public Rating()
        {
            DefaultStyleKey = typeof(Rating);
        }

        /// <summary>
        /// This method is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _horizontalScaleAnimation = GetTemplateChild("HorizontalScaleAnimation") as DoubleAnimation;
            _horizontalScaleStoryboard = GetTemplateChild("HorizontalScaleStoryboard") as Storyboard;
            _backgroundBorder = GetTemplateChild("BackgroundBorder") as Border;
            _fillBorder = GetTemplateChild("FillBorder") as Border;
            _clipper = GetTemplateChild("ClippingPath") as Path;
            SizeChanged += Rating_SizeChanged;
            UpdateIndicator();
        }

        /// <summary>
        /// Handles the size changed event of the rating.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e <see cref="System.Windows.SizeChangedEventArgs"/> instance containing the event data.</param>
        private void Rating_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateIndicator();

            // The clip is taken from the path's rendered geometry after each resize, so both
            // borders follow the star shape at the new size.
            _backgroundBorder.Clip = _clipper.RenderedGeometry;
            _fillBorder.Clip = _clipper.RenderedGeometry;
        }

        /// <summary>
        /// Gets or sets the text brush.
        /// </summary>
        public Brush TextBrush
        {
            get { return (Brush)GetValue(TextBrushProperty); }
            set { SetValue(TextBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the target.
        /// </summary>
        public double Target
        {
            get { return (double)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        /// <summary>
        /// Called when the Target property is changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs.</param>
        private static void OnTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rating rating = d as Rating;
            rating.UpdateIndicator();
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Called when the Value Dependency property value changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs.</param>
        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rating rating = d as Rating;
            // Keeps the preview in step with the committed score.
            rating._rating = (double)e.NewValue;
            rating.UpdateIndicator();
        }

        /// <summary>
        /// Gets or sets a value indicating whether this rating is readonly.
        /// </summary>
        /// <value><c>true</c> if read only; otherwise, <c>false</c>.</value>
        public bool IsReadonly
        {
            get { return (bool)GetValue(IsReadonlyProperty); }
            set { SetValue(IsReadonlyProperty, value); }
        }

        /// <summary>
        /// Called before the MouseMove event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (IsReadonly)
                return;

            // The clipping path, not the control, is the reference width here and in
            // UpdateIndicator.
            double fillBorderWidth = _clipper.ActualWidth;
            double mousePosition = e.GetPosition(_clipper).X;
            double startValue = Target / 5;
            double preciseValue = (mousePosition / fillBorderWidth) * Target;
            // Adds half a star (Target / 5 is one star) before rounding to a whole unit, so the
            // preview runs ahead of the pointer. With Target 100 and a 200-wide path, x = 50 gives
            // 25 + 10 = 35. A zero-wide path gives NaN at x = 0, which UpdateIndicator ignores.
            _rating = System.Math.Round(preciseValue + startValue / 2);
            UpdateIndicator();

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Called before the MouseUp event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // When read-only, _rating still equals Value, so a click writes the same score back.
            Value = _rating;

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Called before the MouseLeave event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Drops the preview so the stored score is the committed one again.
            _rating = Value;
            UpdateIndicator();

            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Updates the indicator.
        /// </summary>
        private void UpdateIndicator()
        {
            // Nothing can animate before the template is applied, and a NaN preview would give a
            // NaN width.
            if (_horizontalScaleStoryboard == null || double.IsNaN(_rating))
                return;

            double percentage;
            // Read-only controls always show the committed Value; editable ones show the mouse
            // preview.
            if (IsReadonly)
            {
                // A Target of zero or less shows an empty fill instead of dividing by it.
                percentage = Target > 0 ? Value / Target : 0;
            }
            else
            {
                percentage = Target > 0 ? _rating / Target : 0;
            }
            // Clamps so a pointer past either edge, or a Value above Target, keeps the fill within
            // the path.
            if (percentage < 0)
            {
                percentage = 0;
            }
            else if (percentage > 1)
            {
                percentage = 1;
            }

            double? oldTo = _horizontalScaleAnimation.To;
            double? newTo = _clipper.ActualWidth * percentage;

            // Mouse moves that map to the same score leave the running animation alone rather than
            // restarting it.
            if (oldTo == newTo)
                return;

            _horizontalScaleStoryboard.Stop();

            // Starts from the previous target, not the current animated width, so an interrupted
            // animation jumps to where it was heading before moving on.
            _horizontalScaleAnimation.From = oldTo;
            _horizontalScaleAnimation.To = newTo;

            _horizontalScaleStoryboard.Begin();
        }
    }
}
