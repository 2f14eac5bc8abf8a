using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.OperationsDashboard.Internal.Controls;

namespace ESRI.ArcGIS.OperationsDashboard.Internal {
    internal partial class DesktopOperationView : System.Windows.Controls.UserControl {
        private readonly Dictionary<WindowInfo, Window> _windows = new Dictionary<WindowInfo, Window>();
        private DesktopOperationViewModel _operation;

        /// <summary>
        /// InitializeComponent loads the XAML and assigns named parts such as DockSite; they are
        /// null before it runs.
        /// </summary>
        public DesktopOperationView() {
            InitializeComponent();
            // The floating widgets open in windows owned by the main window while the view is
            // shown, and close with it.
            OperationViewModel.Follow<DesktopOperationViewModel>(this, LayoutRoot, e => e.PropertyNameIs(() => _operation.Layout), operation => {
                _operation = operation;
                ShowFloatingWidgets();
            });
        }

        /// <summary>
        /// Opens a window for each entry of Layout.Windows at its position and size, and closes the
        /// windows whose entry or widget is gone. A moved or resized window writes back its entry.
        /// </summary>
        private void ShowFloatingWidgets() {
            var entries = _operation == null || _operation.Layout.Windows == null ? new WindowInfo[0] : _operation.Layout.Windows;
            foreach (var info in _windows.Keys.Where(info => !entries.Contains(info) || IsEmpty(info)).ToList()) {
                var window = _windows[info];
                _windows.Remove(info);
                window.Close();
            }
            foreach (var info in entries.Where(info => !_windows.ContainsKey(info) && !IsEmpty(info))) {
                var window = new Window {
                    Owner = Window.GetWindow(this),
                    ShowInTaskbar = false,
                    Content = SplitContainer.CreateContent(info.Layout, _operation),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                var widgetContainer = _operation.FindWidgetContainer(info.Layout);
                if (widgetContainer != null)
                    window.SetBinding(Window.TitleProperty, new Binding("Widget.Caption") { Source = widgetContainer });
                var size = Parse(info.Size);
                if (size != null) {
                    window.Width = size[0];
                    window.Height = size[1];
                }
                var position = Parse(info.Position);
                if (position != null) {
                    window.WindowStartupLocation = WindowStartupLocation.Manual;
                    window.Left = position[0];
                    window.Top = position[1];
                }
                var entry = info;
                var operation = _operation;
                // Once the window has shown, a move or resize also leaves the view modified.
                window.LocationChanged += (s, e) => {
                    entry.Position = string.Format(CultureInfo.InvariantCulture, "{0},{1}", window.Left, window.Top);
                    if (window.IsLoaded)
                        operation.Modified = true;
                };
                window.SizeChanged += (s, e) => {
                    entry.Size = string.Format(CultureInfo.InvariantCulture, "{0},{1}", e.NewSize.Width, e.NewSize.Height);
                    if (window.IsLoaded)
                        operation.Modified = true;
                };
                window.Closed += (s, e) => {
                    if (_windows.ContainsKey(entry) && _windows[entry] == window)
                        _windows.Remove(entry);
                };
                _windows[info] = window;
                window.Show();
            }
        }

        /// <summary>
        /// A floating widget that is no longer in the view leaves nothing to show.
        /// </summary>
        private bool IsEmpty(WindowInfo info) {
            return info.Layout is WidgetDockingContent && _operation.FindWidgetContainer(info.Layout) == null;
        }

        /// <summary>
        /// Reads "x,y" or "width,height"; null when the entry holds no such pair (a new window has
        /// an empty position).
        /// </summary>
        private static double[] Parse(string value) {
            var parts = (value ?? "").Split(',');
            double first, second;
            if (parts.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out first)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out second))
                return new[] { first, second };
            return null;
        }
    }
}
