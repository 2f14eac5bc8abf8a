/*
 * Attached boolean property that, when set to true on a UI element, makes every Hyperlink
 * navigation request bubbling up to that element open its absolute URI through Process.Start
 * instead of navigating in place. Setting it back to false detaches the handler again.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Helpers
{
    public static class HyperlinkHelper
    {
        public static readonly DependencyProperty LaunchBrowserProperty = DependencyProperty.RegisterAttached("LaunchBrowser", typeof(bool), typeof(HyperlinkHelper), new PropertyMetadata(false, LaunchBrowserChanged));

        static void LaunchBrowserChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DependencyObject d = (DependencyObject)sender;
            bool newValue = (bool)e.NewValue;
            // The target must be a UIElement, since the cast throws otherwise. Removal works with
            // a new delegate instance because delegates to the same static method compare equal.
            if (newValue)
            {
                ((UIElement)d).AddHandler(Hyperlink.RequestNavigateEvent, new System.Windows.Navigation.RequestNavigateEventHandler(OnHyperLinkClicked));
            }
            else
            {
                ((UIElement)d).RemoveHandler(Hyperlink.RequestNavigateEvent, new System.Windows.Navigation.RequestNavigateEventHandler(OnHyperLinkClicked));
            }
        }

        public static void SetLaunchBrowser(DependencyObject d, bool value)
        {
            d.SetValue(LaunchBrowserProperty, value);
        }
        public static bool GetLaunchBrowser(DependencyObject d)
        {
            return (bool)d.GetValue(LaunchBrowserProperty);
        }

        static void OnHyperLinkClicked(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            string uri = e.Uri.AbsoluteUri;
            Process.Start(new ProcessStartInfo(uri));
            // Marking the event handled stops any enclosing navigation host from also navigating
            // to the URI.
            e.Handled = true;
        }
    }
}
