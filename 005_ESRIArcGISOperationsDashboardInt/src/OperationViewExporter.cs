/*
 * Creates an operation view item on the portal from the current OperationViewModel, then uploads
 * its real content. ExportLayout first creates the item using the settable metadata properties.
 * SaveOperationView then serialises the non-excluded widgets, the interval settings, the data
 * sources and the add-in ids, together with either a desktop docking layout or a tablet panel
 * layout. FolderId, Title, Tags, Summary, Description and Thumbnail are read only when
 * ExportLayout creates the item, so they must be set before that call.
 */
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Dialogs;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.FeatureDetails;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Histogram;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Legend;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.List;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.OperationsDashboard.Internal
{
    internal class OperationViewExporter
    {
        OperationViewModel _operationViewModel;
        /// <summary>
        /// SaveOperationView assigns this before building layouts, and CreateDesktopLayout filters
        /// on it instead of taking a parameter; null means nothing is excluded.
        /// </summary>
        List<WidgetViewModel> _excludedWidgets;
        public OperationViewExporter(OperationViewModel operationViewModel)
        {
            _operationViewModel = operationViewModel;
        }

        public string FolderId
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public string Tags 
        { 
            get; 
            set; 
        }

        public string Summary
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// This stream is passed to AddOperationView at creation, and this class neither opens nor
        /// disposes it.
        /// </summary>
        public System.IO.Stream Thumbnail
        {
            get;
            set;
        }



        /// <summary>
        /// Returns the new item once its content upload, run under a progress dialog, has
        /// succeeded. A null result means the created item was not an ArcGISPortalItem, or the
        /// upload failed or was cancelled.
        /// </summary>
        internal async Task<ArcGISPortalItem> ExportLayout(bool tabletLayout, List<WidgetViewModel> excludedWidgets)
        {
            var createdOptions = await Portal
                .AddOperationView(
                    Portal.Instance,
                    FolderId,
                    /* Data - never used, we always call UpdateContent on the returned item after creation */
                    "{}",
                    this.Title,
                    this.Tags,
                    this.Summary,
                    this.Description,
                    this.Thumbnail,
                    tabletLayout ? TabletOperationViewModel.TypeKeyword : DesktopOperationViewModel.TypeKeyword
                );
            var item = createdOptions as ArcGISPortalItem;
            // vm is null exactly when the created object is not an ArcGISPortalItem; in that case
            // no content is uploaded and null is returned.
            var vm = item != null ? new PortalItemViewModel(item) : null;
            if (vm != null)
            {
                await vm.GetData(); // pre-refresh item properties
                // The save task starts here, before the dialog opens, and the progress dialog
                // tracks it. Any dialog result other than true returns null, and nothing here
                // removes the item already created.
                var saveTask = this.SaveOperationView(tabletLayout, vm, excludedWidgets);
                var message = string.Format(StringResources.SavingMessage, vm.Title);
                if (DialogManager.ShowDialog(new ProgressDialogViewModel(saveTask, StringResources.Save, message), this) != true)
                    return null;
            }
            return item;
        }

        private async Task SaveOperationView(bool tabletLayout, PortalItemViewModel item, List<WidgetViewModel> excludedWidgets)
        {
            var widgets = new List<Widget>();
            foreach (var w in _operationViewModel.Widgets)
            {
                // A null exclusion list keeps every widget. Membership is tested with
                // List.Contains, so the view models' default equality decides.
                if (excludedWidgets == null || !excludedWidgets.Contains(w))
                    widgets.Add(w.Widget);
            }
            var data = new OperationView()
            {
                Interval = _operationViewModel.Interval,
                IntervalType = _operationViewModel.IntervalType,
                StandaloneDataSources = _operationViewModel.StandaloneDataSources.ToArray(),
                AddInIds = _operationViewModel.AddInIds.ToArray(),
                Widgets = widgets.ToArray()
            };

            // For a multi-tenant portal reporting exactly version 2.2, the interval type is forced
            // to Single; every other portal keeps the copied value.
            if (Portal.Instance.ArcGISPortalInfo.PortalMode == PortalMode.MultiTenant && Portal.CurrentVersion == new Version(2, 2))
            {
                data.IntervalType = IntervalType.Single;
            }

            // This must be assigned before CreateDesktopLayout runs; the tablet builder receives
            // the list as an argument instead.
            _excludedWidgets = excludedWidgets;
            // Only one of Layout or TabletLayout is filled, matching the type keyword chosen when
            // the item was created.
            if (tabletLayout)
                data.TabletLayout = this.CreateTabletLayout(excludedWidgets);
            else
                data.Layout = this.CreateDesktopLayout();
            await item.UpdateContent(WebUtil.SaveObject(data), null, null);
        }

        private DockingLayout CreateDesktopLayout()
        {
            var layout = new DockingLayout();
            // The root starts as docking content with no widget id, so a view without a map still
            // has a root. Each map widget replaces it, so with two maps the later one in Widgets
            // order wins.
            layout.Root = new WidgetDockingContent();
            var windows = new List<WindowInfo>();
            foreach (var widget in _operationViewModel.Widgets)
            {
                // Excluded widgets are skipped so the desktop layout matches the saved widget list.
                if (_excludedWidgets != null && _excludedWidgets.Contains(widget))
                    continue;
                if (widget is MapWidgetViewModel)
                {
                    layout.Root = new WidgetDockingContent()
                    {
                        WidgetId = widget.Widget.Id
                    };
                }
                else
                {
                    // Each non-map widget becomes its own floating window, in the order of the
                    // Widgets collection.
                    windows.Add(DesktopOperationViewModel.CreateFloatingWindow(widget.Widget.Id));
                }
            }
            // When no widget floats, Windows is left unassigned rather than set to an empty array.
            if (windows.Count > 0)
                layout.Windows = windows.ToArray();
            return layout;

        }

        /// <summary>
        /// Panel order is list widgets first, then detail, histogram and legend widgets, then the
        /// rest grouped by three. Example: 1 list, 2 dependents and 6 others give FullPage,
        /// TwoThirdsTop, TwoThirdsTop, Thirds, FullPage.
        /// </summary>
        private TabletLayout CreateTabletLayout(List<WidgetViewModel> excludedWidgets)
        {
            var layout = new TabletLayout();
            var panels = new List<Panel>();
            List<WidgetViewModel> unassociated_widgets = new List<WidgetViewModel>();
            List<WidgetViewModel> dependent_widgets = new List<WidgetViewModel>();
            foreach (var w in _operationViewModel.Widgets)
            {
                if (excludedWidgets != null && excludedWidgets.Contains(w))
                    continue;

                // The map is stored separately in MapWidgetId and never placed in a panel; a later
                // map overwrites an earlier one.
                if (w is MapWidgetViewModel)
                {
                    layout.MapWidgetId = w.Widget.Id;
                }
                else if (w is ListWidgetViewModel)
                {
                    // List panels come first because every other panel is built only after this
                    // loop ends. Panel ids come from w.Id, whereas the map id comes from
                    // w.Widget.Id.
                    panels.Add(new Panel()
                    {
                        LayoutType = PanelType.FullPage,
                        WidgetIds = new string[] { w.Id }
                    });
                }
                else if (w is FeatureDetailsWidgetViewModel || w is HistogramWidgetViewModel || w is LegendWidgetViewModel)
                {
                    dependent_widgets.Add(w);
                }
                else
                {
                    unassociated_widgets.Add(w);
                }
            }

            // Each dependent widget, in order, takes the first still-unassigned other widget into
            // a TwoThirdsTop panel, listing itself first. Once the others run out, the remaining
            // dependents get full pages. Example: 3 dependents and 1 other give TwoThirdsTop,
            // FullPage, FullPage and leave no others.
            foreach (var w in dependent_widgets)
            {
                Panel panel = null;
                if (unassociated_widgets.Count > 0)
                {
                    panel = new Panel()
                    {
                        LayoutType = PanelType.TwoThirdsTop,
                        WidgetIds = new string[] { w.Id, unassociated_widgets[0].Id }
                    };
                    unassociated_widgets.RemoveAt(0);
                }
                else
                {
                    panel = new Panel()
                    {
                        LayoutType = PanelType.FullPage,
                        WidgetIds = new string[] { w.Id }
                    };
                }
                panels.Add(panel);
            }

            // Leftover widgets fill Thirds panels three at a time, and the remainder of 0, 1 or 2
            // decides the last panel. Example: 5 others with no dependents give Thirds then
            // Halves, while exactly 3 give a single Thirds.
            while (unassociated_widgets.Count >= 3)
            {
                var panel = new Panel()
                {
                    LayoutType = PanelType.Thirds,
                    WidgetIds = new string[] { unassociated_widgets[0].Id, unassociated_widgets[1].Id, unassociated_widgets[2].Id }
                };
                panels.Add(panel);
                unassociated_widgets.RemoveRange(0, 3);
            }

            if (unassociated_widgets.Count == 2)
            {
                var panel = new Panel()
                {
                    LayoutType = PanelType.Halves,
                    WidgetIds = new string[] { unassociated_widgets[0].Id, unassociated_widgets[1].Id }
                };
                panels.Add(panel);
            }
            else if (unassociated_widgets.Count == 1)
            {
                var panel = new Panel()
                {
                    LayoutType = PanelType.FullPage,
                    WidgetIds = new string[] { unassociated_widgets[0].Id }
                };
                panels.Add(panel);
            }

            // If only a map, or nothing, remains after exclusions, this is an empty array.
            layout.Panels = panels.ToArray();
            return layout;
        }
    }
}
