/*
 * Holds one page of a tablet operation as a list of widget slots, and keeps the operation's Panels
 * collection in order when a page is added, removed, moved or given a new layout. Each panel wraps
 * a Panel model whose LayoutType sets how many slots exist (one, two or three, via WidgetCount)
 * and whose WidgetIds are matched to the operation's widget containers when the view model is
 * built. A layout change does not mutate a view model in place: the model is rewritten and
 * CreateTabletPanel builds a replacement that takes the old one's position. After each change to
 * Panels, UpdatePanelButtons re-announces the move flags of every panel, since each depends on its
 * index.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.TabletPanels
{
    internal abstract class TabletPanelViewModel : ViewModel
    {
        private Panel _panel;

        /// <summary>
        /// Builds one element per stored id, with a null container when no match is found, then
        /// pads with empty elements up to the layout's count. Example: a Thirds panel with one id
        /// gets one filled element, a second because it is not FullPage with one element, and a
        /// third because it is Thirds with two. Padding only adds elements; it does not remove
        /// surplus ones.
        /// </summary>
        protected TabletPanelViewModel(Panel panel, ObservableCollection<WidgetContainerViewModel> widgetContainers)
        {
            var panelElements = new List<TabletPanelElementViewModel>();
            foreach (var widgetId in panel.WidgetIds)
            {
                WidgetContainerViewModel existingWidget = FindWidgetContainer(widgetContainers, widgetId);

                panelElements.Add(new TabletPanelElementViewModel()
                {
                    WidgetContainer = existingWidget
                });
            }

            if (panelElements.Count == 0)
            {
                panelElements.Add(new TabletPanelElementViewModel());
            }

            if (panel.LayoutType != PanelType.FullPage && panelElements.Count == 1)
            {
                panelElements.Add(new TabletPanelElementViewModel());
            }

            if (panel.LayoutType == PanelType.Thirds && panelElements.Count == 2)
            {
                panelElements.Add(new TabletPanelElementViewModel());
            }

            PanelElements = panelElements;
            _panel = panel;
        }

        /// <summary>
        /// Linear search returning the first container whose widget id equals the requested id;
        /// null entries are skipped, and a null collection or no match yields null.
        /// </summary>
        private WidgetContainerViewModel FindWidgetContainer(ObservableCollection<WidgetContainerViewModel> widgetContainers, string widgetId)
        {
            if (widgetContainers == null)
            {
                return null;
            }

            foreach (var widgetContainer in widgetContainers)
            {
                if (widgetContainer != null &&
                    widgetContainer.Widget.Id == widgetId)
                {
                    return widgetContainer;
                }
            }
            return null;
        }

        /// <summary>
        /// Order follows the model's WidgetIds, which SetLayoutType relies on when it maps slots
        /// back to ids.
        /// </summary>
        public List<TabletPanelElementViewModel> PanelElements { get; private set; }

        public PanelType LayoutType
        {
            get
            {
                return _panel.LayoutType;
            }
        }

        /// <summary>
        /// Rebuilds this panel under a new layout type. When the new type holds fewer widgets, the
        /// surplus ones are first handed to a fresh panel inserted right after this one, and then
        /// the ids are rewritten.
        /// </summary>
        public void SetLayoutType(PanelType panelType)
        {
            var opView = MainViewModel.Instance.Operation as TabletOperationViewModel;

            int currentNumberWidgets = WidgetCount(_panel.LayoutType);
            int newNumberWidgets = WidgetCount(panelType);

            // move surplus widgets into a new panel after this one
            if (newNumberWidgets < currentNumberWidgets)
            {
                // Example: Thirds to FullPage leaves 3 - 1 = 2 surplus widgets, so the new panel
                // is Halves; Thirds to Halves leaves 1, which keeps FullPage.
                int numWidgets = currentNumberWidgets - newNumberWidgets;
                var newPanelType = PanelType.FullPage;
                if (numWidgets == 2)
                {
                    newPanelType = PanelType.Halves;
                }
                AddPanel(newPanelType, new List<string>(), opView.Panels.IndexOf(this) + 1, opView.WidgetContainers);

                // The stack is filled in list order, so each Pop returns the last remaining
                // element. From Thirds to FullPage, slot 1 of the new panel receives element 2 and
                // slot 0 receives element 1, keeping their relative order.
                var movingWidgets = new Stack<TabletPanelElementViewModel>(PanelElements);

                var targetElements = opView.Panels[opView.Panels.IndexOf(this) + 1].PanelElements;

                for (int i = numWidgets-1; i >= 0; i--)
                {
                    // SwapWidget works from the operation's MovingWidget, so that is set to each
                    // surplus container just before the call.
                    opView.MovingWidget = movingWidgets.Pop().WidgetContainer;
                    opView.SwapWidget(targetElements[i]);
                }
            }

            List<string> widgetIds = new List<string>();
            foreach (var panelElement in PanelElements)
            {
                if (panelElement.WidgetContainer != null)
                {
                    widgetIds.Add(panelElement.WidgetContainer.Widget.Id);
                }
                else
                {
                    // An empty slot still adds an entry, so every later id keeps its slot
                    // position.
                    widgetIds.Add("");
                }
            }

            // Trims ids to the new layout's count; the two steps chain, so three ids for FullPage
            // lose index 2 and then index 1, leaving one.
            if (widgetIds.Count == 3 && panelType != PanelType.Thirds)
            {
                widgetIds.RemoveAt(2);
            }

            if (widgetIds.Count == 2 && panelType == PanelType.FullPage)
            {
                widgetIds.RemoveAt(1);
            }

            _panel.LayoutType = panelType;
            _panel.WidgetIds = widgetIds.ToArray();

            // The replacement is built from the rewritten model and placed at this panel's current
            // index; afterwards the old view model is no longer in Panels.
            var newPanel = CreateTabletPanel(_panel, opView.WidgetContainers);
            int index = opView.Panels.IndexOf(this);

            // replace with new panel of correct layout type
            opView.Panels.Remove(this);
            opView.Panels.Insert(index, newPanel);

            TabletPanelViewModel.UpdatePanelButtons(opView);
        }

        public static int WidgetCount(PanelType panelType)
        {
            switch (panelType)
            {
                case PanelType.FullPage:
                    {
                        return 1;
                    }
                case PanelType.Thirds:
                    {
                        return 3; 
                    }
                // Halves, both TwoThirds layouts and any unlisted value count as two slots.
                case PanelType.Halves:
                case PanelType.TwoThirdsBottom:
                case PanelType.TwoThirdsTop:
                default:
                    {
                        return 2;
                    }
            }
        }

        public static TabletPanelViewModel CreateTabletPanel(Panel panel, ObservableCollection<WidgetContainerViewModel> widgetContainers)
        {
            // An unlisted layout value throws InvalidOperationException instead of falling back to
            // a default.
            switch (panel.LayoutType)
            {
                case PanelType.FullPage:
                    return new FullPagePanelViewModel(panel, widgetContainers);
                case PanelType.Halves:
                    return new HalvesPanelViewModel(panel, widgetContainers);
                case PanelType.Thirds:
                    return new ThirdsPanelViewModel(panel, widgetContainers);
                case PanelType.TwoThirdsBottom:
                    return new TwoThirdsBottomPanelViewModel(panel, widgetContainers);
                case PanelType.TwoThirdsTop:
                    return new TwoThirdsTopPanelViewModel(panel, widgetContainers);
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Removes this panel and the widgets it holds. An empty panel asks for confirmation. If
        /// any held widget has dependents, each widget goes through the operation's Remove with
        /// false, and the first one that returns false stops the removal, leaving the panel in
        /// place with the widgets before it already cleared. Otherwise a single confirmation covers
        /// everything and each widget goes through Remove with true.
        /// </summary>
        public void Remove()
        {
            var opView = MainViewModel.Instance.Operation as TabletOperationViewModel;
            var panelWidgets = PanelElements.Where(pe=>pe.WidgetContainer != null).ToArray();

            if (!panelWidgets.Any())
            {
                if (DialogManager.ShowMessageBox(ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization.StringResources.RemovePanelMessage, 
                    ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization.StringResources.RemovePanelCaption, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    // user does not want to remove the panel
                    return;
                }
            }
            else
            { 
                if (panelWidgets.Any(pe => opView.HasDependentWidgets(pe.WidgetContainer.Widget)))
                {
                    foreach (var panelWidget in panelWidgets)
                    {
                        if(opView.Remove(panelWidget.WidgetContainer, false))
                        {
                            panelWidget.WidgetContainer = null;
                        }
                        else
                        {
                            // if user does not want to remove panel and widget(s), return
                            return;
                        }
                    }
                }
                else
                {
                    if (MessageBoxResult.Yes != DialogManager.ShowMessageBox(ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization.StringResources.RemovePanelAndWidgetsMessage,
                        ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization.StringResources.RemovePanelAndWidgetsCaption, MessageBoxButton.YesNo))
                    {
                        // user does not want to remove panel and widget(s)
                        return;
                    }

                    foreach (var panelWidget in panelWidgets)
                    {
                        // Only slots whose removal returned true are cleared; the panel is removed
                        // regardless.
                        if(opView.Remove(panelWidget.WidgetContainer, true))
                        {
                            panelWidget.WidgetContainer = null;
                        }
                    }
                }
            }

            // Reached only when the chosen path finished without the user cancelling.
            opView.Panels.Remove(this);
            TabletPanelViewModel.UpdatePanelButtons(opView);
        }

        public void MoveLeft()
        {
            if (!CanMoveLeft)
            {
                return;
            }

            var opView = MainViewModel.Instance.Operation as TabletOperationViewModel;
            var index = opView.Panels.IndexOf(this);
            // CanMoveLeft has already ensured the index is at least 1, so index - 1 is a valid
            // target.
            opView.Panels.Move(index, index - 1);
            TabletPanelViewModel.UpdatePanelButtons(opView);
        }

        public void MoveRight()
        {
            if (!CanMoveRight)
            {
                return;
            }

            var opView = MainViewModel.Instance.Operation as TabletOperationViewModel;
            var index = opView.Panels.IndexOf(this);
            // CanMoveRight has already ensured the index is below the last position, so index + 1
            // is a valid target.
            opView.Panels.Move(index, index + 1);
            TabletPanelViewModel.UpdatePanelButtons(opView);
        }

        /// <summary>
        /// Both flags depend on a panel's index and on the collection count, so any change to
        /// Panels can flip them on every panel, not only the one that moved.
        /// </summary>
        public static void UpdatePanelButtons(TabletOperationViewModel opView)
        {
            foreach (var panel in opView.Panels)
            {
                panel.NotifyPropertyChanged(() => panel.CanMoveLeft);
                panel.NotifyPropertyChanged(() => panel.CanMoveRight);
            }
        }

        public bool CanMoveLeft
        {
            get
            {
                var opView = MainViewModel.Instance.Operation as TabletOperationViewModel;
                // A lone panel or the first panel cannot move left.
                return opView.Panels.Count > 1 && opView.Panels.IndexOf(this) != 0;
            }
        }

        public bool CanMoveRight
        {
            get
            {
                var opView = MainViewModel.Instance.Operation as TabletOperationViewModel;
                // A lone panel or the last panel cannot move right.
                return opView.Panels.Count > 1 && opView.Panels.IndexOf(this) < opView.Panels.Count - 1;
            }
        }

        /// <summary>
        /// Inserts an empty panel at this panel's own index, so it appears before this one and this
        /// panel shifts one place right. No container collection is passed, so every slot starts
        /// empty.
        /// </summary>
        public void AddPanel(PanelType panelType)
        {
            var opView = MainViewModel.Instance.Operation as TabletOperationViewModel;
            AddPanel(panelType, new List<string>(), opView.Panels.IndexOf(this), null);
        }

        /// <summary>
        /// Builds a Panel model from the given ids, wraps it with CreateTabletPanel and inserts it
        /// at panelIndex, which must lie between 0 and the current count.
        /// </summary>
        public void AddPanel(PanelType panelType, List<string> ids, int panelIndex, ObservableCollection<WidgetContainerViewModel> widgetContainers)
        {
            var panel = new Panel()
            {
                LayoutType = panelType,
                WidgetIds = ids.ToArray()
            };

            var newPanel = TabletPanelViewModel.CreateTabletPanel(panel, widgetContainers);
            var opView = MainViewModel.Instance.Operation as TabletOperationViewModel;
            opView.Panels.Insert(panelIndex, newPanel);
            TabletPanelViewModel.UpdatePanelButtons(opView);
        }
    }

    /// <summary>
    /// Each layout subclass only forwards to the base constructor and adds no members;
    /// CreateTabletPanel chooses among them by LayoutType.
    /// </summary>
    internal class FullPagePanelViewModel : TabletPanelViewModel
    {
        public FullPagePanelViewModel(Panel panel, ObservableCollection<WidgetContainerViewModel> widgetContainers) : base(panel, widgetContainers)
        {
        }
    }

    internal class HalvesPanelViewModel : TabletPanelViewModel
    {
        public HalvesPanelViewModel(Panel panel, ObservableCollection<WidgetContainerViewModel> widgetContainers)
            : base(panel, widgetContainers)
        {
        }
    }

    internal class ThirdsPanelViewModel : TabletPanelViewModel
    {
        public ThirdsPanelViewModel(Panel panel, ObservableCollection<WidgetContainerViewModel> widgetContainers)
            : base(panel, widgetContainers)
        {
        }
    }

    internal class TwoThirdsBottomPanelViewModel : TabletPanelViewModel
    {
        public TwoThirdsBottomPanelViewModel(Panel panel, ObservableCollection<WidgetContainerViewModel> widgetContainers)
            : base(panel, widgetContainers)
        {
        }
    }

    internal class TwoThirdsTopPanelViewModel : TabletPanelViewModel
    {
        public TwoThirdsTopPanelViewModel(Panel panel, ObservableCollection<WidgetContainerViewModel> widgetContainers)
            : base(panel, widgetContainers)
        {
        }
    }
}
