/*
 * Builds a palette control from the Colors array. When the template is applied, each color becomes
 * one column in a horizontal WrapPanel, which is placed in the ColorPanelContent part. A column
 * holds a bordered swatch of the color itself and, below it, a bordered stack of shades derived
 * through HslColor. Every swatch's Click goes to one handler, which copies that swatch's color
 * into SelectedColor and then raises ColorPicked. The palette is built only in OnApplyTemplate, so
 * it reflects Colors as it stood at that moment.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ESRI.ArcGIS.AppCore.Controls
{
    /// <summary>
    /// The template must supply a ContentControl with this name; OnApplyTemplate sets its Content
    /// to the generated palette.
    /// </summary>
    [TemplatePart(Name = "ColorPanelContent", Type = typeof(ContentControl))]
    public class ColorPicker : Control
    {
        #region Public Properties

        /// <summary>
        /// Read only in OnApplyTemplate. Null leaves the ColorPanelContent part untouched, and an
        /// empty array gives an empty WrapPanel.
        /// </summary>
        public static readonly DependencyProperty ColorsProperty =
            DependencyProperty.Register("Colors", typeof(Color[]), typeof(ColorPicker));

        public Color[] Colors
        {
            get { return (Color[])GetValue(ColorsProperty); }
            set { SetValue(ColorsProperty, value); }
        }

        /// <summary>
        /// No metadata is passed, so the default is default(Color), with all four channels at zero,
        /// until a swatch is clicked or a value is set.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPicker), null);

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Size of every swatch; defaults to 14. The border around the base swatch is made 2 larger
        /// so its 1-unit edge fits on both sides.
        /// </summary>
        public static readonly DependencyProperty SwatchWidthProperty =
            DependencyProperty.Register("SwatchWidth", typeof(double), typeof(ColorPicker),
            new PropertyMetadata(14.0));

        public double SwatchWidth
        {
            get { return (double)GetValue(SwatchWidthProperty); }
            set { SetValue(SwatchWidthProperty, value); }
        }


        public static readonly DependencyProperty SwatchHeightProperty =
            DependencyProperty.Register("SwatchHeight", typeof(double), typeof(ColorPicker),
            new PropertyMetadata(14.0));


        public double SwatchHeight
        {
            get { return (double)GetValue(SwatchHeightProperty); }
            set { SetValue(SwatchHeightProperty, value); }
        }


        /// <summary>
        /// Right-hand margin of both borders in a column, so it sets the gap between neighbouring
        /// columns in the WrapPanel; defaults to 3.
        /// </summary>
        public static readonly DependencyProperty SwatchMarginProperty =
            DependencyProperty.Register("SwatchMargin", typeof(double), typeof(ColorPicker),
            new PropertyMetadata(3.0));


        public double SwatchMargin
        {
            get { return (double)GetValue(SwatchMarginProperty); }
            set { SetValue(SwatchMarginProperty, value); }
        }


        /// <summary>
        /// When true, the default, each column shows five shades; when false, the lightest and
        /// darkest are left out, leaving three.
        /// </summary>
        public static readonly DependencyProperty FullStackProperty =
            DependencyProperty.Register("FullStack", typeof(bool), typeof(ColorPicker),
            new PropertyMetadata(true));

        public bool FullStack
        {
            get { return (bool)GetValue(FullStackProperty); }
            set { SetValue(FullStackProperty, value); }
        }
        #endregion

        public ColorPicker()
        {
            DefaultStyleKey = typeof(ColorPicker);
        }

        /// <summary>
        /// Calls base first, then returns early when Colors is null; otherwise one column is added
        /// per color in array order, so wrapping follows that order.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Colors == null)
                return;

            //stuff our colors into our stacks
            WrapPanel wrapStackPanel = new WrapPanel() { Orientation = Orientation.Horizontal };

            for (int i = 0; i < Colors.Length; i++)
            {
                wrapStackPanel.Children.Add(CreateColorStackPanel(Colors[i]));
            }

            ContentControl colorPanelContent = GetTemplateChild("ColorPanelContent") as ContentControl;
            colorPanelContent.Content = wrapStackPanel;
        }

        /// <summary>
        /// Returns a vertical StackPanel: first a bordered swatch with the unmodified color, then a
        /// second border holding the shade stack. All shades come from HDRColor, built from the
        /// input color, whose lightness is reset before the shades are taken.
        /// </summary>
        private StackPanel CreateColorStackPanel(Color color)
        {
            HslColor HDRColor = HslColor.FromColor(color);
            HDRColor.Lighten(50);
            StackPanel stackPanel = new StackPanel();
            Border border = new Border()
            {
                Width = SwatchWidth + 2,
                Height = SwatchHeight + 2,
                BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.LightGray),
                BorderThickness = new Thickness(1),
                Margin = new Thickness(0, 0, SwatchMargin, 3)
            };

            ColorSwatch baseColorSwatch = new ColorSwatch()
            {
                Width = SwatchWidth,
                Height = SwatchHeight,
                Color = color
            };
            baseColorSwatch.Click += new RoutedEventHandler(ColorSwitch_Click);
            border.Child = baseColorSwatch;
            stackPanel.Children.Add(border);

            Border colorBorder = new Border()
            {
                BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.LightGray),
                BorderThickness = new Thickness(1),
                Margin = new Thickness(0, 0, SwatchMargin, 5)
            };

            // Replaces lightness with 0.575 plus one fifteenth of its current value. A current L
            // of 0.3 gives 0.575 + 0.02 = 0.595, and 0.9 gives 0.635.
            HDRColor.L = 0.575 + (HDRColor.L / 15);

            StackPanel colorStackPanel = new StackPanel();

            // From top to bottom, the stack runs Lighten(50), Lighten(25), the adjusted color,
            // Darken(25) and Darken(50).
            ColorSwatch lightSwatch = new ColorSwatch()
            {
                Width = SwatchWidth,
                Height = SwatchHeight,
                Color = HDRColor.Lighten(50).ToColor()
            };
            lightSwatch.Click += new RoutedEventHandler(ColorSwitch_Click);
            if (FullStack)
                colorStackPanel.Children.Add(lightSwatch);

            ColorSwatch translucentSwatch = new ColorSwatch()
            {
                Width = SwatchWidth,
                Height = SwatchHeight,
                Color = HDRColor.Lighten(25).ToColor()
            };
            translucentSwatch.Click += new RoutedEventHandler(ColorSwitch_Click);
            colorStackPanel.Children.Add(translucentSwatch);

            ColorSwatch primarySwatch = new ColorSwatch()
            {
                Width = SwatchWidth,
                Height = SwatchHeight,
                Color = HDRColor.ToColor()
            };
            primarySwatch.Click += new RoutedEventHandler(ColorSwitch_Click);
            colorStackPanel.Children.Add(primarySwatch);

            ColorSwatch darkTranslucentSwatch = new ColorSwatch()
            {
                Width = SwatchWidth,
                Height = SwatchHeight,
                Color = HDRColor.Darken(25).ToColor()
            };
            darkTranslucentSwatch.Click += new RoutedEventHandler(ColorSwitch_Click);
            colorStackPanel.Children.Add(darkTranslucentSwatch);

            ColorSwatch darkSwatch = new ColorSwatch()
            {
                Width = SwatchWidth,
                Height = SwatchHeight,
                Color = HDRColor.Darken(50).ToColor()
            };
            darkSwatch.Click += new RoutedEventHandler(ColorSwitch_Click);
            if (FullStack)
                colorStackPanel.Children.Add(darkSwatch);

            colorBorder.Child = colorStackPanel;
            stackPanel.Children.Add(colorBorder);
            return stackPanel;
        }

        /// <summary>
        /// Delegate for ColorPicked; ce carries the same color just stored in SelectedColor.
        /// </summary>
        public delegate void ColorPickedEventHandler(object sender, ColorEventArgs ce);

        public event ColorPickedEventHandler ColorPicked;

        /// <summary>
        /// Shared by every swatch, so sender is the clicked ColorSwatch. SelectedColor is set
        /// before the event fires, so handlers that read it see the new value.
        /// </summary>
        private void ColorSwitch_Click(object sender, RoutedEventArgs e)
        {
            SelectedColor = ((ColorSwatch)sender).Color;
            if (ColorPicked != null)
                ColorPicked(this, new ColorEventArgs(SelectedColor));
        }
    }

    /// <summary>
    /// Carries the picked color to ColorPicked handlers.
    /// </summary>
    public class ColorEventArgs : System.EventArgs
    {
        public Color Color { get; set; }

        public ColorEventArgs(Color color)
        {
            Color = color;
        }
    }
}
