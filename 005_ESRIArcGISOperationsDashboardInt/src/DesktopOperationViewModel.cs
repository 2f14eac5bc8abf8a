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
            WidgetContainers.CollectionChanged += (s, e) => NotifyPropertyChanged(() => Layout);
        }

        public DesktopOperationViewModel(PortalItemViewModel item, OperationView operationView)
            : base(item, operationView)
        {
            Layout = operationView.Layout ?? new DockingLayout { Root = new WidgetDockingContent() };
            // The dock site and the floating windows are built again from Layout when it changes
            // (in a new view as in a loaded one).
            WidgetContainers.CollectionChanged += (s, e) => NotifyPropertyChanged(() => Layout);
        }

        public DockingLayout Layout { get; private set; }

        /// <summary>
        /// The container of the widget that a widget docking content holds, or null.
        /// </summary>
        public WidgetContainerViewModel FindWidgetContainer(DockingContent content)
        {
            var widget = content as WidgetDockingContent;
            return widget == null ? null : WidgetContainers.FirstOrDefault(c => c.Widget.Id == widget.WidgetId);
        }

        /// <summary>
        /// A widget that is not docked floats in a 400x400 window placed by the system.
        /// </summary>
        public static WindowInfo CreateFloatingWindow(string widgetId)
        {
            return new WindowInfo
            {
                Layout = new WidgetDockingContent { WidgetId = widgetId },
                Size = "400,400",
                Position = ""
            };
        }

        /// <summary>
        /// A widget fills the first empty place of the dock site (one whose widget is not in the
        /// view); when there is none it floats.
        /// </summary>
        protected override void HostWidget(WidgetContainerViewModel widgetContainer)
        {
            var place = FindEmptyPlace(Layout.Root);
            if (place != null)
            {
                place.WidgetId = widgetContainer.Widget.Id;
            }
            else
            {
                var windows = new List<WindowInfo>(Layout.Windows ?? new WindowInfo[0]);
                windows.Add(CreateFloatingWindow(widgetContainer.Widget.Id));
                Layout.Windows = windows.ToArray();
            }
            NotifyPropertyChanged(() => Layout);
        }

        /// <summary>
        /// Places of widgets that were removed are dropped before the layout is saved.
        /// </summary>
        protected override DockingLayout GetDockingLayout()
        {
            var ids = new HashSet<string>(Widgets.Select(w => w.Id));
            ClearRemovedWidgets(Layout.Root, ids);
            if (Layout.Windows != null)
                Layout.Windows = Layout.Windows.Where(w => !(w.Layout is WidgetDockingContent) || ids.Contains(((WidgetDockingContent)w.Layout).WidgetId)).ToArray();
            return Layout;
        }

        private WidgetDockingContent FindEmptyPlace(DockingContent content)
        {
            var container = content as SplitContainerDockingContent;
            if (container != null)
                return (container.Children ?? new DockingContent[0]).Select(FindEmptyPlace).FirstOrDefault(place => place != null);
            return content is WidgetDockingContent && FindWidgetContainer(content) == null ? (WidgetDockingContent)content : null;
        }

        private static void ClearRemovedWidgets(DockingContent content, HashSet<string> ids)
        {
            var widget = content as WidgetDockingContent;
            if (widget != null && !ids.Contains(widget.WidgetId))
                widget.WidgetId = null;
            var container = content as SplitContainerDockingContent;
            if (container != null && container.Children != null)
                foreach (var child in container.Children)
                    ClearRemovedWidgets(child, ids);
        }
    }
}
