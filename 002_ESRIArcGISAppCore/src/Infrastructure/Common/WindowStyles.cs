using System.Windows;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    /// <summary>
    /// Attached properties that hide title bar buttons on a Window. Set from XAML on the window
    /// element.
    /// </summary>
    public class WindowStyles : DependencyObject
    {
        /// <summary>
        /// If set to true, disables the maximize and minimize buttons on the window. 
        /// </summary>
        public static readonly DependencyProperty RemoveMinimizeAndMaximizeButtonsProperty = DependencyProperty.RegisterAttached(
            "RemoveMinimizeAndMaximizeButtons",
            typeof(bool),
            typeof(WindowStyles),
            new PropertyMetadata(RemoveMinimizeAndMaximizeButtonsChanged));

        /// <summary>
        /// Will check for value RemoveMinimizeAndMaximizeButtons property
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void RemoveMinimizeAndMaximizeButtonsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // On any element that is not a Window the property is stored but has no effect.
            Window window = d as Window;

            if (window == null)
            {
                return;
            }

            // The flag is inverted, so true here passes false to WindowUtils.
            WindowUtils.ChangeMinimizeAndMaximizeButtons(window, !(bool)e.NewValue);
        }

        /// <summary>
        /// Permits the attached property to save a value
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetRemoveMinimizeAndMaximizeButtons(
          UIElement element, bool value)
        {
            element.SetValue(RemoveMinimizeAndMaximizeButtonsProperty, value);
        }

        /// <summary>
        /// Permits the attached property value to be retrieved.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        internal static bool GetRemoveMinimizeAndMaximizeButtons(UIElement element)
        {
            return (bool)element.GetValue(RemoveMinimizeAndMaximizeButtonsProperty);
        }
        /// <summary>
        /// If set to true, disables the close button on the window. Use with caution.
        /// </summary>
        public static readonly DependencyProperty RemoveCloseButtonProperty = DependencyProperty.RegisterAttached(
            "RemoveCloseButton",
            typeof(bool),
            typeof(WindowStyles),
            new PropertyMetadata(RemoveCloseButtonChanged));

        /// <summary>
        /// Will check for value changed for RemoveCloseButton
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void RemoveCloseButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Window window = d as Window;

            if (window == null)
            {
                return;
            }

            // The flag is inverted, so true removes the close button.
            WindowUtils.ChangeSystemsMenu(window, !(bool)e.NewValue);
        }

        /// <summary>
        /// Permits attached property to save a value
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetRemoveCloseButton(
          UIElement element, bool value)
        {
            element.SetValue(RemoveCloseButtonProperty, value);
        }

        /// <summary>
        /// Permits the attached property value to be retrieved.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        internal static bool GetRemoveCloseButton(UIElement element)
        {
            return (bool)element.GetValue(RemoveCloseButtonProperty);
        }
    }
}
