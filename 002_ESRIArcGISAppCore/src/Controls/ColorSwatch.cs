/*
 * Button that shows a single color: when its template is applied, the template part named
 * "ColorRectangle" is filled with a solid brush of Color.
 */
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Controls
{
    public class ColorSwatch : Button
    {
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(ColorSwatch), new PropertyMetadata(default(Color)));

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public ColorSwatch()
        {
            DefaultStyleKey = typeof (ColorSwatch);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no Rectangle with that name, nothing is filled, and the brush
            // built here reflects Color as it is when the template is applied.
            Rectangle colorRect = GetTemplateChild("ColorRectangle") as Rectangle;
            if (colorRect != null)
            {
                colorRect.Fill = new SolidColorBrush(Color);
            }
        }

    }
}
