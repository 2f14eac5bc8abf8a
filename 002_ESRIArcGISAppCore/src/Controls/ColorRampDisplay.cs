/*
 * Templated control that displays a color ramp, taking layout hints (orientation, item height and
 * width) and the colors to draw as dependency properties. Assigning ColorRamp pushes that ramp's
 * Colors into the Colors property, which the template can bind to. Colors may also be set
 * directly, but the next ColorRamp change overwrites it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Controls
{
    public class ColorRampDisplay : Control
    {
        /// <summary>
        /// Defaults are a vertical layout with items 15 high and 20 wide.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(ColorRampDisplay),
            new PropertyMetadata(Orientation.Vertical));

        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register(
            "ItemHeight", typeof(int), typeof(ColorRampDisplay),
            new PropertyMetadata(15));

        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register(
            "ItemWidth", typeof(int), typeof(ColorRampDisplay),
            new PropertyMetadata(20));

        /// <summary>
        /// Registered with only a change callback, so ColorRamp and Colors default to null.
        /// </summary>
        public static readonly DependencyProperty ColorRampProperty = DependencyProperty.Register(
            "ColorRamp", typeof(ColorRamp), typeof(ColorRampDisplay),
            new PropertyMetadata(OnColorRampPropertyChanged));

        public static readonly DependencyProperty ColorsProperty = DependencyProperty.Register(
            "Colors", typeof(List<Color>), typeof(ColorRampDisplay),
            new PropertyMetadata(OnColorsPropertyChanged));

        public ColorRampDisplay()
        {
            // The control's look comes from the default style keyed by this type.
            DefaultStyleKey = typeof (ColorRampDisplay);
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public int ItemHeight
        {
            get { return (int)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        public int ItemWidth
        {
            get { return (int)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        public ColorRamp ColorRamp
        {
            get { return (ColorRamp)GetValue(ColorRampProperty); }
            set { SetValue(ColorRampProperty, value); }
        }

        
        public List<Color> Colors
        {
            get { return (List<Color>)GetValue(ColorsProperty); }
            set
            {
                SetValue(ColorsProperty, value);
            }
        }

        /// <summary>
        /// Runs only when the ColorRamp value itself changes, so Colors is refreshed only when a
        /// different ramp is assigned.
        /// </summary>
        private static void OnColorRampPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorRampDisplay colorRampDisplay = (ColorRampDisplay) d;
            ColorRamp value = e.NewValue as ColorRamp;
            // A null ramp clears Colors to null rather than leaving the previous colors in place.
            colorRampDisplay.Colors = value != null ? value.Colors : null;
        }

        private static void OnColorsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
