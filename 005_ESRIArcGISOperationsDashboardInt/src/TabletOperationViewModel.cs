/*
 * Keeps a tablet view's layout as a map widget id plus a list of panels, each element of which
 * points at one widget container or none. On load, PostInitializeWidgets fills them from the saved
 * TabletLayout after the base has created the containers. New widgets are placed through
 * HostWidget, and GetTabletLayout writes the layout back for saving. A handler on WidgetContainers
 * clears the map id and any slot that pointed at a removed container. Moving a widget takes two
 * steps: set MovingWidget, then call SwapWidget with the target slot.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.OperationsDashboard.Internal.TabletPanels;

namespace ESRI.ArcGIS.OperationsDashboard.Internal
{
    /// <summary>
    /// A view laid out for a single display: one map behind a row of panels, each holding one to
    /// three widgets.
    /// </summary>
    internal class TabletOperationViewModel : OperationViewModel
    {
        public const string TypeKeyword = "Tablet";

        private WidgetContainerViewModel _movingWidget;
        private string _mapWidgetId;

        public TabletOperationViewModel()
        {
            // Both constructors share Init, so Panels exists and removals are watched whichever
            // way the view model is made.
            Init();
        }

        public TabletOperationViewModel(PortalItemViewModel item, OperationView operationView)
            : base(item, operationView)
        {
            Init();
        }

        private void Init()
        {
            Panels = new ObservableCollection<TabletPanelViewModel>();
            WidgetContainers.CollectionChanged += WidgetContainers_CollectionChanged;
        }

        public ObservableCollection<TabletPanelViewModel> Panels { get; private set; }

        public string MapWidgetId
        {
            get { return _mapWidgetId; }
            private set
            {
                // MapWidgetContainer is derived from the id, so it is announced only when the id
                // actually changed.
                if (SetProperty(ref _mapWidgetId, value, () => MapWidgetId))
                    NotifyPropertyChanged(() => MapWidgetContainer);
            }
        }

        /// <summary>
        /// The container of the background map, or null.
        /// </summary>
        public WidgetContainerViewModel MapWidgetContainer
        {
            // Looked up on every read; a null id, or one with no matching container, gives null.
            get { return WidgetContainers.FirstOrDefault(c => c.Widget.Id == MapWidgetId); }
        }

        /// <summary>
        /// The widget the user picked up; SwapWidget puts it down.
        /// </summary>
        public WidgetContainerViewModel MovingWidget
        {
            get { return _movingWidget; }
            set { SetProperty(ref _movingWidget, value, () => MovingWidget); }
        }

        /// <summary>
        /// Exchanges the moving widget with the content of the target slot, empty or not.
        /// </summary>
        public void SwapWidget(TabletPanelElementViewModel target)
        {
            var moving = MovingWidget;
            // Cleared first, so the pick-up ends even when the swap then does nothing.
            MovingWidget = null;
            // Dropping a widget onto its own slot returns early and does not mark the view
            // modified.
            if (moving == null || target.WidgetContainer == moving)
                return;
            // With the moving widget in slot A and the target B holding X, A gets X and B gets the
            // moving widget. If the moving widget is in no slot, the target's old widget leaves
            // the panels.
            var source = Panels.SelectMany(p => p.PanelElements).FirstOrDefault(e => e.WidgetContainer == moving);
            if (source != null)
                source.WidgetContainer = target.WidgetContainer;
            target.WidgetContainer = moving;
            Modified = true;
        }

        protected override void PostInitializeWidgets()
        {
            var layout = OperationViewToLoad.TabletLayout;
            MapWidgetId = layout.MapWidgetId;
            // A layout without panels gives an empty list; the map id may be null.
            foreach (var panel in layout.Panels ?? new Panel[0])
                Panels.Add(TabletPanelViewModel.CreateTabletPanel(panel, WidgetContainers));
            TabletPanelViewModel.UpdatePanelButtons(this);
        }

        /// <summary>
        /// The first map becomes the background map; any other widget goes into the first empty
        /// slot, or into a new full page panel at the end.
        /// </summary>
        protected override void HostWidget(WidgetContainerViewModel widgetContainer)
        {
            // Applies only while no map id is set; a second map widget is placed in a slot like
            // any other widget.
            if (widgetContainer.Widget is MapWidgetViewModel && string.IsNullOrEmpty(MapWidgetId))
            {
                MapWidgetId = widgetContainer.Widget.Id;
                return;
            }
            var slot = Panels.SelectMany(p => p.PanelElements).FirstOrDefault(e => e.WidgetContainer == null);
            if (slot != null)
            {
                slot.WidgetContainer = widgetContainer;
                return;
            }
            // CreateTabletPanel receives this one-widget id list together with WidgetContainers.
            var panel = new Panel { LayoutType = PanelType.FullPage, WidgetIds = new[] { widgetContainer.Widget.Id } };
            Panels.Add(TabletPanelViewModel.CreateTabletPanel(panel, WidgetContainers));
            TabletPanelViewModel.UpdatePanelButtons(this);
        }

        protected override TabletLayout GetTabletLayout()
        {
            return new TabletLayout
            {
                MapWidgetId = MapWidgetId,
                Panels = Panels.Select(p => new Panel
                {
                    LayoutType = p.LayoutType,
                    WidgetIds = p.PanelElements.Select(e => e.WidgetContainer == null ? "" : e.WidgetContainer.Widget.Id).ToArray()
                }).ToArray()
            };
        }

        private void WidgetContainers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only events that carry OldItems, such as Remove and Replace, are handled; adds are
            // ignored.
            if (e.OldItems == null)
                return;
            foreach (WidgetContainerViewModel removed in e.OldItems)
            {
                if (removed.Widget.Id == MapWidgetId)
                    MapWidgetId = null;
                // Every slot holding the removed container is emptied, not just the first.
                foreach (var element in Panels.SelectMany(p => p.PanelElements).Where(el => el.WidgetContainer == removed))
                    element.WidgetContainer = null;
            }
        }
    }
}
