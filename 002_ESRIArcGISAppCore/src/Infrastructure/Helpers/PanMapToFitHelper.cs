/*
 * Pans a map just far enough to bring a displayed element, plus a margin, fully into view once
 * that element has finished laying out. PanMap arms a 100 ms timer together with a one-shot
 * LayoutUpdated handler that restarts the timer, so the measurement waits for layout to settle.
 * The tick handler then measures the element in the map's screen coordinates and computes how far
 * it overshoots each edge. ScreenToMap converts that pixel offset to map units, and the map is
 * recentered by that amount.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Helpers
{
    internal class PanMapToFitHelper
    {
        public static void PanMap(Map map, FrameworkElement element, double margin)
        {
            DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(100) };

            EventHandler layoutUpdatedEvent = null;
            layoutUpdatedEvent = (sender, e) =>
            {
                // Attempt to Use the smallest delay time. Do not assume the control has
                // loaded after one timer tick.
                element.LayoutUpdated -= layoutUpdatedEvent;
                // Restarting the timer pushes the measurement back a full interval after the first
                // layout pass. If the tick has already run, the timer is disabled and nothing
                // restarts.
                if (timer.IsEnabled)
                {
                    timer.Stop();
                    timer.Start();
                }
            };
            element.LayoutUpdated += layoutUpdatedEvent;

            EventHandler timerTickEvent = null;
            timerTickEvent = (sender, e) =>
            {
                // Get rect of element relative to the map
                timer.Tick -= timerTickEvent;
                timer.Stop();

                // Bounds are in the element's own coordinates. The margin is added on every side
                // so the panned element keeps that distance from the map edge; empty bounds are
                // left uninflated.
                Rect elementBounds = VisualTreeHelper.GetDescendantBounds(element);
                if (!elementBounds.IsEmpty)
                    elementBounds.Inflate(margin, margin);

                // Do nothing if the control does not fit in the map
                if ((map.ActualWidth < elementBounds.Width) || (map.ActualHeight < elementBounds.Height))
                    return;

                // element may not be child of map
                GeneralTransform transform = null;
                // TransformToVisual throws when the element and the map share no common visual
                // ancestor, in which case no pan happens.
                try
                {
                    transform = element.TransformToVisual(map);
                }
                catch (Exception)
                { }

                if (transform == null)
                    return;

                Point elementPoint = transform.Transform(elementBounds.TopLeft);

                Point deltaPoint = new Point(0, 0);

                // Example: with a map 400 px high, an element whose top is at 350 and whose height
                // is 100 overshoots the bottom by 50, so deltaPoint.Y is 50. A top at -20 gives
                // -20 instead.
                if (elementPoint.Y < 0)
                {
                    deltaPoint.Y = elementPoint.Y;
                }
                else if ((elementPoint.Y + elementBounds.Height) > ((FrameworkElement)map).ActualHeight)
                {
                    deltaPoint.Y = (elementPoint.Y + elementBounds.Height) - ((FrameworkElement)map).ActualHeight;
                }
                if (elementPoint.X < 0)
                {
                    deltaPoint.X = elementPoint.X;
                }
                else if ((elementPoint.X + elementBounds.Width) > ((FrameworkElement)map).ActualWidth)
                {
                    deltaPoint.X = (elementPoint.X + elementBounds.Width) - ((FrameworkElement)map).ActualWidth;
                }
                if ((deltaPoint.X != 0) || (deltaPoint.Y != 0))
                {
                    MapPoint mapPoint = map.Extent.GetCenter();
                    mapPoint.X += ScreenToMap(map, deltaPoint.X);
                    // Screen Y grows downward while map Y grows upward, so the vertical shift is
                    // subtracted.
                    mapPoint.Y -= ScreenToMap(map, deltaPoint.Y);
                    map.PanTo(mapPoint);
                }

            };
            timer.Tick += timerTickEvent;
            timer.Start();
        }

        /// <summary>
        /// Converts a screen distance in pixels to map units by measuring it along the X axis from
        /// the screen origin. The same X-axis scale is also applied to vertical offsets.
        /// </summary>
        static double ScreenToMap(Map map, double distance)
        {
            MapPoint mapZero = map.ScreenToMap(new Point(0, 0));
            MapPoint deltaMap = map.ScreenToMap(new Point(distance, 0));
            return deltaMap.X - mapZero.X;
        }

    }
}
