using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.OperationsDashboard.Internal
{
    /// <summary>
    /// A view laid out for one or more desktop displays: a docked tree of widgets plus floating
    /// widget windows.
    /// </summary>
    internal class DesktopOperationViewModel : OperationViewModel
    {
        public const string TypeKeyword = "Desktop";

        public DesktopOperationViewModel()
        {
            Layout = new DockingLayout { Root = new WidgetDockingContent() };
        }

        public DesktopOperationViewModel(PortalItemViewModel item, OperationView operationView)
            : base(item, operationView)
        {
            Layout = operationView.Layout ?? new DockingLayout { Root = new WidgetDockingContent() };
        }

        public DockingLayout Layout { get; private set; }

        /// <summary>
        /// The first widget fills an empty dock site; later ones open in a 400x400 window.
        /// </summary>
        protected override void HostWidget(WidgetContainerViewModel widgetContainer)
        {
            var root = Layout.Root as WidgetDockingContent;
            if (root != null && string.IsNullOrEmpty(root.WidgetId))
            {
                root.WidgetId = widgetContainer.Widget.Id;
                return;
            }
            var windows = new List<WindowInfo>(Layout.Windows ?? new WindowInfo[0]);
            windows.Add(new WindowInfo
            {
                Layout = new WidgetDockingContent { WidgetId = widgetContainer.Widget.Id },
                Size = "400,400",
                Position = ""
            });
            Layout.Windows = windows.ToArray();
        }

        /// <summary>
        /// Places of widgets that were removed are dropped before the layout is saved.
        /// </summary>
        protected override DockingLayout GetDockingLayout()
        {
            var ids = new HashSet<string>(Widgets.Select(w => w.Id));
            var root = Layout.Root as WidgetDockingContent;
            if (root != null && !ids.Contains(root.WidgetId))
                root.WidgetId = null;
            if (Layout.Windows != null)
                Layout.Windows = Layout.Windows.Where(w => !(w.Layout is WidgetDockingContent) || ids.Contains(((WidgetDockingContent)w.Layout).WidgetId)).ToArray();
            return Layout;
        }
    }
}
