/*
 * Acts as the view model of one operation view: it loads a saved view from a portal item, wraps
 * its widgets in containers, tracks standalone data sources and writes everything back as
 * serialized content on save. Data source changes flow from widget-owned or standalone collections
 * through NotifyDataSourceUpdated and NotifyDataSourceRemoved to the widgets that consume them,
 * with feature selection updates debounced. One DispatcherTimer drives refresh, either every
 * Interval seconds or, in PerLayer mode, at the GCD of all intervals. Activate must run after
 * construction; when a view is loaded, IsInitialized turns true only once both pending counters
 * reach zero, which starts the timer and shows warnings, and Deactivate tears timers and
 * subscriptions down. Subclasses supply hosting, layouts and widget colors through the abstract
 * and virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Globalization;

using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Portal;

using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Addins;
using ESRI.ArcGIS.AppCore.Widgets.Dialogs;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Addin;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Custom;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;

using ESRI.ArcGIS.AppCore;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.ContentBrowser;

using ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs;
using ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization;

namespace ESRI.ArcGIS.OperationsDashboard.Internal
{
    internal abstract class OperationViewModel : ESRI.ArcGIS.AppCore.Widgets.OperationViewModel
    {
        /// <summary>
        /// Debounce timers for feature selection sources, keyed by source; an entry exists only
        /// while an update for that source is waiting to be delivered.
        /// </summary>
        private readonly Dictionary<DataSource, DispatcherTimer> _throttleSelectionDataSources = new Dictionary<DataSource, DispatcherTimer>();
        private FrameworkElement _printElement;
        private ESRI.ArcGIS.AppCore.ContentBrowser.PortalItemViewModel _contentItem;
        private ObservableCollection<DataSource> _standaloneDataSources;
        private int _interval;
        private MenuBarViewModel _menuBar;
        private IntervalType _intervalType;
        private DispatcherTimer _timer;
        /// <summary>
        /// Stays at -1 until InitializeStandaloneDataSources sets it, so Widget_Initialized cannot
        /// mark the view initialized before the standalone sources have been counted; while it is
        /// above zero, standalone collection changes are ignored.
        /// </summary>
        private int _unInitializedDataSources = -1;
        /// <summary>
        /// Counts only data-source-provider widgets that were not yet initialized when loaded; each
        /// Initialized event decrements it.
        /// </summary>
        private int _unInitializedWidgets;
        private bool _isConfiguring;
        private bool _isInitialized;

        /// <summary>
        /// Called by ShowAddWidgetDialog after the new container is already in WidgetContainers.
        /// </summary>
        protected abstract void HostWidget(WidgetContainerViewModel widgetContainer);

        /// <summary>
        /// Creates a new instance of the OperationViewModel.
        /// </summary>
        protected OperationViewModel()
        {
            // Publishes this instance through the base class's static Instance before anything
            // else, so code reached from the rest of the constructor, such as MenuBarViewModel,
            // can find it.
            ESRI.ArcGIS.AppCore.Widgets.OperationViewModel.Instance = this;
            AddinsHost = new AddinsHostViewModel();
            WidgetContainers = new ObservableCollection<WidgetContainerViewModel>();
            WidgetContainers.CollectionChanged += WidgetContainers_CollectionChanged;
            // Goes through the property setter so the collection-changed handler is attached to
            // the new collection.
            StandaloneDataSources = new ObservableCollection<DataSource>();

            // Defaults to a 30-second PerLayer refresh. A multi-tenant portal at version 2.2
            // switches the default to Single.
            Interval = 30;
            IntervalType = IntervalType.PerLayer;
            if (Portal.Instance.ArcGISPortalInfo.PortalMode == PortalMode.MultiTenant && ESRI.ArcGIS.AppCore.Infrastructure.Portal.CurrentVersion == new Version(2, 2))
            {
                IntervalType = IntervalType.Single;
            }
           
            // Created last, after the interval defaults are set, because it is handed this
            // instance.
            MenuBar = new MenuBarViewModel(this);
        }
        /// <summary>
        /// Used by Load; the view to load is only stored here and is turned into widgets and
        /// sources later by Activate.
        /// </summary>
        protected OperationViewModel(ESRI.ArcGIS.AppCore.ContentBrowser.PortalItemViewModel item, OperationView operationView) : this()
        {
            OperationViewToLoad = operationView;
            ContentItem = item;
        }

        public override IEnumerable<ESRI.ArcGIS.AppCore.Widgets.Widgets.WidgetViewModel> Widgets
        {
            // Derived from the containers on every call, so it always matches WidgetContainers and
            // keeps their order.
            get { return WidgetContainers.Select(container => container.Widget); }
        }

        public override ObservableCollection<DataSource> StandaloneDataSources
        {
            get { return _standaloneDataSources; }
            protected set
            {
                // Moves the handler from the old collection to the new one so only the current
                // collection raises StandaloneDataSources_CollectionChanged.
                if (_standaloneDataSources != null)
                {
                    _standaloneDataSources.CollectionChanged -= StandaloneDataSources_CollectionChanged;
                }
                _standaloneDataSources = value;
                if (_standaloneDataSources != null)
                {
                    _standaloneDataSources.CollectionChanged += StandaloneDataSources_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Gets the content item asscoiated with the operation view.
        /// </summary>
        public override ESRI.ArcGIS.AppCore.ContentBrowser.PortalItemViewModel ContentItem
        {
            get { return _contentItem; }
            protected set
            {
                // Unsubscribing before SetProperty and resubscribing after means reassigning the
                // same item still leaves exactly one handler attached.
                if (_contentItem != null)
                {
                    _contentItem.PropertyChanged -= ContentItem_PropertyChanged;
                }

                // The derived properties are announced only when the reference actually changes,
                // because all three read ContentItem.
                if (SetProperty(ref _contentItem, value, () => ContentItem))
                {
                    NotifyPropertyChanged(() => HasBeenSaved);
                    NotifyPropertyChanged(() => Title);
                    NotifyPropertyChanged(() => CanSaveAs);
                }

                if (_contentItem != null)
                {
                    _contentItem.PropertyChanged += ContentItem_PropertyChanged;
                }
            }
        }

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // IsNetworkAvailable has no field; raising the change makes bindings query the system
            // again.
            NotifyPropertyChanged(() => IsNetworkAvailable);
        }

        /// <summary>
        /// Gets whether a network is available.
        /// </summary>
        public bool IsNetworkAvailable
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        public bool HasBeenSaved
        {
            get { return (ContentItem != null); }
        }

        public string Title
        {
            get
            {
                // For example, a saved item titled Ops becomes "Ops - " followed by the
                // application title when the main view model can configure; an unsaved view uses
                // the Untitled resource instead.
                var title = HasBeenSaved ? ContentItem.Title : StringResources.Untitled;
                if (MainViewModel.Instance.CanConfigure)
                {
                    title += " - " + StringResources.AppTitle;
                }
                return title;
            }
        }

        public override int Interval
        {
            get { return _interval; }
            set
            {
                // Before initialization the value is only stored; the IsInitialized setter calls
                // SetupTimer once the view is ready, and that call reads it.
                if (SetProperty(ref _interval, value, () => Interval) && IsInitialized)
                {
                    SetupTimer();
                }
            }
        }

        public override IntervalType IntervalType
        {
            get { return _intervalType; }
            set
            {
                // An unchanged value returns early, so assigning the same mode never restarts the
                // timer.
                if (!SetProperty(ref _intervalType, value, () => IntervalType))
                {
                    return;
                }
                if (IsInitialized)
                {
                    SetupTimer();
                }
            }
        }

        public static async Task<OperationViewModel> Load(ESRI.ArcGIS.AppCore.ContentBrowser.PortalItemViewModel item)
        {
            // A null result covers read failures, exceptions and views whose version is above 1.2,
            // so the caller must check for null.
            var operationView = await LoadOperationView(item);
            if (operationView != null)
            {
                OperationViewModel operation = null;
                // The presence of a tablet layout alone decides which subclass is built.
                if (operationView.TabletLayout != null)
                {
                    operation = new TabletOperationViewModel(item, operationView);
                }
                else
                {
                    operation = new DesktopOperationViewModel(item, operationView);
                }
                var recentItems = ESRI.ArcGIS.AppCore.Infrastructure.Common.RecentItems.InstanceFor("RecentOperationViews");
                // The item is made recent first, then the list is copied and the item removed from
                // the copy, so the open view never appears among its own recent views.
                await recentItems.MakeRecent(item);
                operation.RecentOperationViews = new List<ESRI.ArcGIS.AppCore.ContentBrowser.PortalItemViewModel>(recentItems.Items);
                operation.RecentOperationViews.Remove(item);
                return operation;
            }
            return null;
        }

        public override void NotifyDataSourceUpdated(DataSource dataSource)
        {
            // Only consumer widgets are asked, and only those whose ConsumesDataSource accepts the
            // source Id receive the update.
            IEnumerable<WidgetContainerViewModel> widgetContainers = WidgetContainers.Where(c => c.Widget.IsDataSourceConsumer);
            foreach (var widgetContainer in widgetContainers)
            {
                if (widgetContainer.Widget.ConsumesDataSource(dataSource.Id))
                {
                    widgetContainer.Widget.DataSourceUpdated(dataSource);
                }
            }
        }

        public override void NotifyDataSourceRemoved(DataSource dataSource)
        {
            IEnumerable<WidgetContainerViewModel> widgetContainers = WidgetContainers.Where(c => c.Widget.IsDataSourceConsumer);
            foreach (var containerVM in widgetContainers)
            {
                if (containerVM.Widget.ConsumesDataSource(dataSource.Id))
                {
                    containerVM.Widget.DataSourceRemoved(dataSource);
                }
            }
        }

        public override IList<DataSource> GetDataSources()
        {
            // Rebuilt on every call: sources of provider widgets in container order first, then
            // the standalone sources, so callers get a fresh list each time.
            var dataSources = new List<DataSource>();
                 
            IEnumerable<WidgetContainerViewModel> widgetContainers = WidgetContainers.Where(c => c.Widget.IsDataSourceProvider);
            foreach (var widgetContainer in widgetContainers)
            {
                dataSources.AddRange(widgetContainer.Widget.DataSources);
            }
            dataSources.AddRange(StandaloneDataSources);
            return dataSources;
        }

        /// <summary>
        /// Pushes every available source that the given widget consumes into that one widget; used
        /// after a widget is added or reconfigured.
        /// </summary>
        protected void UpdateDataSources(WidgetViewModel widgetViewModel)
        {
            if (!widgetViewModel.IsDataSourceConsumer)
            {
                return;
            }
            var dataSources = GetDataSources();
            foreach (DataSource dataSource in dataSources)
            {
                if (widgetViewModel.ConsumesDataSource(dataSource.Id))
                {
                    widgetViewModel.DataSourceUpdated(dataSource);
                }
            }
        }

        internal void UpdateDataSources()
        {
            // Refreshes only sources marked AutoUpdate, then hands the full list, including
            // non-auto-updating sources, to each map widget for its dynamic layers.
            var dataSources = GetDataSources();
            foreach (DataSource dataSource in dataSources)
            {
                if (dataSource.AutoUpdate)
                {
                    UpdateDataSource(dataSource);
                }
            }

            var widgets = Widgets.OfType<MapWidgetViewModel>();
            foreach (MapWidgetViewModel widgetViewModel in widgets)
            {
                widgetViewModel.RefreshDynamicMapLayersTimerTick(dataSources);
            }
        }

        public override void UpdateDataSource(DataSource dataSource)
        {
            // Selection sources are debounced; every other source is delivered immediately to each
            // container whose widget consumes its Id.
            var selectionDS = dataSource as FeatureSelectionDataSource;
            if (selectionDS != null)
            {
                ThrottleSelectionDataSourceUpdate(dataSource);
                return;
            }
            foreach (WidgetContainerViewModel widgetContainer in WidgetContainers)
            {
                if (widgetContainer.Widget.ConsumesDataSource(dataSource.Id))
                {
                    widgetContainer.Widget.DataSourceUpdated(dataSource);
                }
            }
        }
        private void ThrottleSelectionDataSourceUpdate(DataSource dataSource)
        {
            // First call for a source starts a 200 ms timer; later calls while it is pending
            // restart it, so the update fires 200 ms after the last call. For example, calls at 0,
            // 100 and 250 ms give one delivery at about 450 ms.
            if (!_throttleSelectionDataSources.ContainsKey(dataSource))
            {
                var timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(200),
                };
                timer.Tick += (o, e) =>
                {
                    // The timer is stopped and its entry removed before delivering, so a call made
                    // during delivery starts a fresh debounce instead of restarting this one.
                    timer.Stop();
                    _throttleSelectionDataSources.Remove(dataSource);
                    foreach (WidgetContainerViewModel widgetContainer in WidgetContainers)
                    {
                        if (widgetContainer.Widget.ConsumesDataSource(dataSource.Id))
                        {
                            widgetContainer.Widget.DataSourceUpdated(dataSource);
                        }
                    }
                };
                _throttleSelectionDataSources.Add(dataSource, timer);
                timer.Start();
            }
            else
            {
                _throttleSelectionDataSources[dataSource].Stop();
                _throttleSelectionDataSources[dataSource].Start();
            }
        }
        public override DataSource FindDataSource(string id)
        {
            // Returns the first match in GetDataSources order, so a widget source wins over a
            // standalone source with the same Id; null when nothing matches.
            return GetDataSources().FirstOrDefault(dataSource => dataSource.Id == id);
        }

        public override WidgetViewModel FindWidget(string id)
        {
            // Compares the Id of the wrapped widget model, not of the container; returns null when
            // no container matches.
            var container = WidgetContainers.FirstOrDefault(c => c.Widget.Widget.Id == id);
            return container != null ? container.Widget : null;
        }

        /// <summary>
        /// Tracks widget initialization and marks the view as initialized once all widgets and data sources are ready.
        /// </summary>
        private void Widget_Initialized(object sender, EventArgs e)
        {
            ((WidgetViewModel)sender).Initialized -= Widget_Initialized;
            // Once the last pending widget reports, colors are assigned and initialization
            // completes only if the standalone data source counter has already reached zero.
            _unInitializedWidgets--;
            if (_unInitializedWidgets != 0)
            {
                return;
            }
            AssignWidgetColors();
            IsInitialized = _unInitializedDataSources == 0 && _unInitializedWidgets == 0;
        }

        private DataSource GetRootDataSource(DataSource dataSource)
        {
            // Walks ParentDataSource links recursively and returns the topmost ancestor, or the
            // source itself when it has no parent.
            return dataSource.ParentDataSource != null ? GetRootDataSource(dataSource.ParentDataSource) : dataSource;
        }

        public void ShowWarnings()
        {
            var warnings = new List<WarningItemViewModel>();
            // The order matters: map widgets claim service URLs in brokenServices first, then
            // standalone sources, then all data sources, so a broken service URL is reported only
            // once, by the first collector that finds it.
            CollectNetworkWarning(warnings);
            var brokenServices = new HashSet<string>();
            CollectMapWidgetsWarnings(warnings, brokenServices);
            CollectStandaloneDataSourcesWarnings(warnings, brokenServices);
            CollectDataSourcesWarnings(warnings, brokenServices);
          
            // The dialog appears only when at least one warning was collected.
            if (warnings.Count < 1)
            {
                return;
            }
            DialogManager.ShowDialog(new WarningDialogViewModel(warnings), this);
        }

        private void CollectDataSourcesWarnings(ICollection<WarningItemViewModel> warnings, ISet<string> brokenServices)
        {
            var imageUri = new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/Warning.png", UriKind.Relative);
            IList<DataSource> dataSources = GetDataSources();
            var brokenDataSources = dataSources.Where(d => d.IsBroken);
            foreach (var brokenDataSource in brokenDataSources)
            {
                // Broken sources are reported through their root, and only roots that are
                // FeatureLayerDataSource or FeatureServiceDataSource produce warnings; other roots
                // are skipped.
                var rootDataSource = GetRootDataSource(brokenDataSource);
                var fsRootDataSource = rootDataSource as FeatureLayerDataSource;
                var flRootDataSource = rootDataSource as FeatureServiceDataSource;
                if (fsRootDataSource == null && flRootDataSource == null)
                {
                    continue;
                }
                string serviceUrl = null;
                // The URL comes from flRootDataSource if present, otherwise from the feature
                // layer, then the webmap layer; a root with neither layer is skipped.
                if (flRootDataSource != null)
                {
                    serviceUrl = flRootDataSource.Url;
                }
                else if (fsRootDataSource.FeatureLayer != null)
                {
                    serviceUrl = fsRootDataSource.FeatureLayer.Url;
                }
                else if (fsRootDataSource.WebmapLayer != null)
                {
                    serviceUrl = fsRootDataSource.WebmapLayer.Url;
                }
                else
                {
                    continue;
                }
                // Add returns false for a URL already collected, which suppresses a duplicate
                // warning.
                if (!brokenServices.Add(serviceUrl))
                {
                    continue;
                }
                var warning = new WarningItemViewModel
                {
                    Caption = AppCore.Widgets.Resources.Localization.StringResources.GetServiceInfoError,
                    Url = serviceUrl,
                    ImageUri = imageUri
                };
                warnings.Add(warning);
            }
        }

        private void CollectNetworkWarning(ICollection<WarningItemViewModel> warnings)
        {
            if (IsNetworkAvailable)
            {
                return;
            }
            var imageUri = new Uri("/OperationsDashboard;component/Resources/Images/NetworkBroken.png", UriKind.Relative);
            var warning = new WarningItemViewModel
                {
                    Caption = StringResources.NetworkUnavailable,
                    ImageUri = imageUri
                };
            warnings.Add(warning);
        }

        private void CollectStandaloneDataSourcesWarnings(ICollection<WarningItemViewModel> warnings, ISet<string> brokenServices)
        {
            IEnumerable<FeatureServiceDataSource> brokenDataSources = StandaloneDataSources.OfType<FeatureServiceDataSource>()
                                                                                           .Where(d => d.IsBroken);
            var imageUri = new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/Warning.png", UriKind.Relative);
            foreach (var dataSource in brokenDataSources)
            {
                // Sources that cannot self-repair always get a missing-item warning, without URL
                // deduplication; the others share deduplication with brokenServices.
                if (!dataSource.CanSelfRepair)
                {
                    var missingServiceItemwarning = new WarningItemViewModel
                    {
                        Caption =
                            string.Format(StringResources.MissingServiceItemFormat, dataSource.Name, dataSource.ServiceItemId),
                        Url = dataSource.Url,
                        ImageUri = imageUri
                    };
                    warnings.Add(missingServiceItemwarning);
                }
                else if (brokenServices.Add(dataSource.Url))
                {
                    var warning = new WarningItemViewModel
                    {
                        Caption = AppCore.Widgets.Resources.Localization.StringResources.GetServiceInfoError,
                        Url = dataSource.Url,
                        ImageUri = imageUri
                    };
                    warnings.Add(warning);
                }
            }
        }

        private void CollectMapWidgetsWarnings(ICollection<WarningItemViewModel> warnings, ISet<string> brokenServices)
        {
            var imageUri = new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/Warning.png", UriKind.Relative);
            var webmapIds = new HashSet<string>();
            var widgets = Widgets.OfType<MapWidgetViewModel>();
            foreach (MapWidgetViewModel widget in widgets)
            {
                // A map widget without a web map gets one warning and its data sources are not
                // examined.
                if (widget.WebMap == null)
                {
                    var warning = new WarningItemViewModel
                    {
                        Caption = string.Format(StringResources.InvalidWebMapFormat, widget.Caption, widget.MapWidget.MapId),
                        ImageUri = imageUri
                    };
                    warnings.Add(warning);
                    continue;
                }
                var brokenDataSources =
                    widget.DataSources.OfType<FeatureLayerDataSource>().Where(ds => ds.IsBroken);
                foreach (var ds in brokenDataSources)
                {
                    if (ds.WebmapLayer == null)
                    {
                        // Missing webmap layers are deduplicated by data source name across all
                        // map widgets, so the same name in two widgets yields one warning naming
                        // only the first widget.
                        if (webmapIds.Add(ds.Name))
                        {
                            var warning = new WarningItemViewModel
                                {
                                    Caption = string.Format(StringResources.WebmapLayerMissingFormat, ds.Name, widget.Caption),
                                    ImageUri = imageUri
                                };
                            warnings.Add(warning);
                        }
                    }
                    else
                    {
                        if (brokenServices.Add(ds.WebmapLayer.Url))
                        {
                            var warning = new WarningItemViewModel
                            {
                                Caption = AppCore.Widgets.Resources.Localization.StringResources.GetServiceInfoError,
                                Url = ds.WebmapLayer.Url,
                                ImageUri = imageUri
                            };
                            warnings.Add(warning);
                        }
                    }
                }
            }
        }

        public IList<WidgetViewModel> FindMapConsumerWidgets(MapWidgetViewModel mapWidget, IEnumerable<WidgetViewModel> widgets)
        {
            var result = new List<WidgetViewModel>();
            // A null map widget yields an empty list rather than null; widgets with no MapConsumer
            // are never matched.
            if (mapWidget == null)
            {
                return result;
            }
            foreach (WidgetViewModel widget in widgets)
            {
                if (string.IsNullOrEmpty(widget.MapConsumer))
                {
                    continue;
                }
                if (widget.MapConsumer == mapWidget.Id)
                {
                    result.Add(widget);
                }
            }
            return result;
        }

        private void StandaloneDataSources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Skipped while standalone sources are being loaded, so loading neither marks the view
            // modified nor duplicates the notifications InitializeDataSource sends.
            if (_unInitializedDataSources > 0)
            {
                return;
            }
            Modified = true;
            // A Replace reports the old items as removed and then the new items as updated; a
            // Reset hits neither branch and only sets Modified.
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (DataSource dataSource in e.OldItems)
                {
                    NotifyDataSourceRemoved(dataSource);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (DataSource dataSource in e.NewItems)
                {
                    NotifyDataSourceUpdated(dataSource);
                }
            }
        }

        private void DataSources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            // Widget-owned collections are handled by the presence of old and new items rather
            // than by action, and they do not set Modified.
            if (e.OldItems != null)
            {
                foreach (DataSource dataSource in e.OldItems)
                {
                    NotifyDataSourceRemoved(dataSource);
                }
            }
            if (e.NewItems != null)
            {
                foreach (DataSource dataSource in e.NewItems)
                {
                    NotifyDataSourceUpdated(dataSource);
                }
            }
        }

        void ContentItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyNameIs(() => _contentItem.Title))
            {
                NotifyPropertyChanged(() => Title);
            }
        }

        private async Task<bool> InitializeDataSource(DataSource dataSource, bool includeTables = false)
        {
            bool success = true;
            // Only FeatureServiceDataSource needs initialization; any other source counts as
            // success and is still announced to consumers.
            var featureServiceDS = dataSource as FeatureServiceDataSource;
            if (featureServiceDS != null)
            {
                success = await featureServiceDS.Initialize(includeTables);
            }
            // Consumers are notified whether or not initialization succeeded, and the counter
            // drops in both cases so loading can still complete.
            NotifyDataSourceUpdated(dataSource);
            _unInitializedDataSources--;
            return success;
        }

        /// <summary>
        /// In Single mode every tick repairs broken sources and refreshes all auto-update sources.
        /// In PerLayer mode the tick is the GCD interval: standalone sources refresh only when the
        /// helper allows it, and each map widget decides per layer.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            if (IntervalType == IntervalType.Single)
            {
                RepairDataSources();
                UpdateDataSources();
                return;
            }

            // PerLayer mode: standalone sources follow the helper built in FindInterval, while
            // each map widget decides for its own layers on every tick.
            RefreshStandaloneDataSourcesTimerTick();

            var mapWidgets = Widgets.OfType<MapWidgetViewModel>();

            foreach (MapWidgetViewModel w in mapWidgets)
            {
                w.RefreshLayersTimerTick();
            }
        }

        private void RefreshStandaloneDataSourcesTimerTick()
        {
            // Each tick is reported to the helper; standalone sources refresh only when it reports
            // CanUpdate, after which it is reset for the next cycle.
            StandAloneIntervalHelper.OnSystemInterval();
            if (!StandAloneIntervalHelper.CanUpdate)
            {
                return;
            }
           
            RepairDataSources();
            foreach (DataSource dataSource in StandaloneDataSources)
            {
                if (dataSource.AutoUpdate)
                {
                    UpdateDataSource(dataSource);
                }
            }
            StandAloneIntervalHelper.Reset();
        }

        /// <summary>
        /// Runs without being awaited by the tick; repairs of standalone sources are awaited one
        /// after another and consumers hear about a source only when its Repair returns true.
        /// </summary>
        private async void RepairDataSources()
        {
            foreach (var widget in Widgets.OfType<MapWidgetViewModel>().Where(w => w.IsBroken))
            {
                widget.Repair();
            }
            var dataSources =
                StandaloneDataSources.OfType<FeatureServiceDataSource>().Where(d => d.IsBroken && d.CanSelfRepair);
            foreach (var dataSource in dataSources)
            {
                var updated = await dataSource.Repair();
                if (updated)
                {
                    NotifyDataSourceUpdated(dataSource);
                }
            }
        }

        public virtual void Activate()
        {
            OperationViewProxy.Instance.IsLoading = true;
            // Only a view built from a loaded OperationView has widgets and sources to create; it
            // is cleared afterwards so a second Activate does not rebuild them.
            if (OperationViewToLoad != null)
            {
                // Widgets are created before standalone sources so the widget counter is set
                // before InitializeStandaloneDataSources may complete initialization
                // synchronously.
                InitializeWidgets();
                InitializeStandaloneDataSources();
                // When initialization already completed synchronously, these assignments rebuild
                // the timer with the saved settings; otherwise the timer is built later from these
                // stored values.
                Interval = OperationViewToLoad.Interval;
                IntervalType = OperationViewToLoad.IntervalType;
                OperationViewToLoad = null;
            }
            else
            {
                IsInitialized = true;
            }
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
        }

        private void InitializeWidgets()
        {
            // Detached while loading so adding saved containers neither marks the view modified
            // nor rebuilds the timer; it is reattached after the loop.
            WidgetContainers.CollectionChanged -= WidgetContainers_CollectionChanged;
            IEnumerable<Widget> widgets = OperationViewToLoad.Widgets.Where(w => w != null);
            foreach (Widget widget in widgets)
            {
                WidgetViewModel widgetViewModel = WrapperFactory.CreateWrapper<WidgetViewModel>(widget);
                widgetViewModel.Activate();
                WidgetContainers.Add(new WidgetContainerViewModel(widgetViewModel, this));
                // Only data source providers are wired to DataSources_CollectionChanged and waited
                // on; other widgets never hold back initialization.
                if (!widgetViewModel.IsDataSourceProvider)
                {
                    continue;
                }
                widgetViewModel.DataSources.CollectionChanged += DataSources_CollectionChanged;
                if (!widgetViewModel.IsInitialized)
                {
                    _unInitializedWidgets++;
                    widgetViewModel.Initialized += Widget_Initialized;
                }
            }
            WidgetContainers.CollectionChanged += WidgetContainers_CollectionChanged;
            PostInitializeWidgets();
        }

        /// <summary>
        /// Hook that runs once all loaded containers are present and the collection handler is
        /// reattached.
        /// </summary>
        protected virtual void PostInitializeWidgets()
        {
        }

        private async void InitializeStandaloneDataSources()
        {
            if (OperationViewToLoad.StandaloneDataSources != null)
            {
                // Set to the full count before the first add, so every Add inside the loop is
                // ignored by StandaloneDataSources_CollectionChanged, including the last one.
                _unInitializedDataSources = OperationViewToLoad.StandaloneDataSources.Length;
                foreach (DataSource dataSource in OperationViewToLoad.StandaloneDataSources)
                {
                    StandaloneDataSources.Add(dataSource);
                    await InitializeDataSource(dataSource, true);
                }
            }
            else
            {
                _unInitializedDataSources = 0;
            }
            // After the awaited loop every source has decremented the counter; an empty array
            // reaches zero directly and initialization then depends only on pending widgets.
            if (_unInitializedDataSources == 0)
            {
                IsInitialized = _unInitializedDataSources == 0 && _unInitializedWidgets == 0;
            }
        }

        public virtual void Deactivate()
        {
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
            // Pending selection debounces are stopped and dropped, so those updates are never
            // delivered.
            foreach (DispatcherTimer timer in _throttleSelectionDataSources.Values)
            {
                timer.Stop();
            }
            _throttleSelectionDataSources.Clear();
            StopTimer();
            // Cleared so the next SetupTimer creates a new timer with a fresh Tick subscription.
            _timer = null;
            foreach (WidgetViewModel widget in Widgets)
            {
                widget.Deactivate();
            }
            AddinsHost.DeActivate();
            OperationViewProxy.Instance.Deactivate();
        }

        /// <summary>
        /// In PerLayer mode only adding or removing a map widget, or a Reset, changes the set of
        /// per-layer intervals, so only these cases rebuild the timer. Only the first new or old
        /// item is examined.
        /// </summary>
        private void WidgetContainers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every change after loading marks the view modified, whatever the refresh mode.
            Modified = true;
            if (IsInitialized && IntervalType == IntervalType.PerLayer)
            {
                WidgetContainerViewModel widgetContainer = null;
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    widgetContainer = e.NewItems[0] as WidgetContainerViewModel;
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    widgetContainer = e.OldItems[0] as WidgetContainerViewModel;
                }
                //if the collection was modified by adding or deleteing a map widget
                // then reset the timer.
                if (widgetContainer != null && widgetContainer.Widget is MapWidgetViewModel
                    || e.Action == NotifyCollectionChangedAction.Reset)
                {
                    SetupTimer();
                }
            }
        }

        public void SetPrintElement(FrameworkElement element)
        {
            _printElement = element;
        }

        /// <summary>
        /// Joins a view of the operation to the view model it shows: the view model prints the
        /// given element, and while the view is loaded, show runs with the view model on load and
        /// on each change that changes picks, and with null once the view is unloaded.
        /// </summary>
        internal static void Follow<T>(FrameworkElement view, FrameworkElement printElement, Func<PropertyChangedEventArgs, bool> changes, Action<T> show) where T : OperationViewModel
        {
            // Shared by the three handlers: set at Loaded from the DataContext of that moment and
            // cleared at Unloaded, so a DataContext change after loading only updates the print
            // element.
            T operation = null;
            PropertyChangedEventHandler changed = (s, e) =>
            {
                if (changes(e))
                    show(operation);
            };
            view.DataContextChanged += (s, e) =>
            {
                var shown = view.DataContext as OperationViewModel;
                if (shown != null)
                    shown.SetPrintElement(printElement);
            };
            view.Loaded += (s, e) =>
            {
                operation = view.DataContext as T;
                if (operation != null)
                    operation.PropertyChanged += changed;
                show(operation);
            };
            view.Unloaded += (s, e) =>
            {
                if (operation != null)
                    operation.PropertyChanged -= changed;
                operation = null;
                show(null);
            };
        }

        public BitmapSource CaptureScreen(int width, int height)
        {
            // Return an empty bitmap if no print element.
            if (_printElement == null)
            {
                // BlackWhite stores one bit per pixel, so a row needs width divided by eight,
                // rounded up: width 10 gives (10 + 7) / 8 = 2 bytes per row.
                int stride = (width + 7) / 8;
                var pixels = new byte[height * stride];

                return BitmapSource.Create(width, height, 96, 96, System.Windows.Media.PixelFormats.BlackWhite, 
                    System.Windows.Media.Imaging.BitmapPalettes.BlackAndWhite, pixels, stride);
            }

            // Preserve ratio of print element for resizing render target.
            double renderRatio = (double)width / height;
            double elementRatio = _printElement.ActualWidth / _printElement.ActualHeight;
            // Shrinks one side to keep the element's aspect ratio. For a request of 800 by 600 and
            // an element of 1000 by 500, 1.33 is below 2, so height becomes 800 / 2 = 400.
            if (renderRatio < elementRatio)
            {
                height = (int)(width / elementRatio);
            }
            else
            {
                width = (int)(height * elementRatio);
            }

            // Create the bitmap for the print element.
            var bitmap = new RenderTargetBitmap(width, height, 96, 96,
                System.Windows.Media.PixelFormats.Default);
            var drawingVisual = new System.Windows.Media.DrawingVisual();

            using (System.Windows.Media.DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                var visualBrush = new System.Windows.Media.VisualBrush(_printElement);
                // The visual brush paints the live element into a rectangle of the fitted size,
                // which is then rendered into the bitmap at 96 DPI.
                drawingContext.DrawRectangle(visualBrush, null,
                    new System.Windows.Rect(new System.Windows.Point(), new Size(width, height)));
            }
            bitmap.Render(drawingVisual);
            return bitmap;
        }

        public void Save()
        {
            // Saving in place needs a saved item owned by the current user; in every other case
            // the backstage opens with its save panel active.
            if (HasBeenSaved && ContentItem.Owner == Portal.Instance.CurrentUser.UserName)
            {
                var task = SaveOperationView(ContentItem);
                var progressMessage = string.Format(StringResources.SavingMessage, ContentItem.Title);
                bool? success = DialogManager.ShowDialog(new AppCore.Widgets.Dialogs.ProgressDialogViewModel(
                        task, StringResources.Save, progressMessage), this);
                // A failed or cancelled save leaves Modified set and stays on the current screen.
                if (!success.GetValueOrDefault() || (success == null))
                {
                    return;
                }
                Modified = false;
                MainViewModel.Instance.ShowOperation();
                return;
            }
            MainViewModel.Instance.ShowBackstage();
            MainViewModel.Instance.Backstage.SavePanelActive = true;
        }

        public bool CanSaveAs
        {
            get
            {
                if (Portal.Instance == null || Portal.Instance.CurrentUser == null)
                {
                    return false;
                }
                // Without a portal user nothing can be saved; otherwise unsaved views and views
                // owned by the user qualify, and other users' views qualify unless their type
                // keywords contain useOnly.
                return (ContentItem == null) || ((ContentItem.Owner == Portal.Instance.CurrentUser.UserName) || !ContentItem.TypeKeywords.Contains("useOnly"));
            }
        }

        /// <summary>
        /// Saves the current operation view as a new portal item.
        /// </summary>
        /// <param name="title">The title of the operation view.</param>
        /// <returns>The new portal item, or null if it could not be created.</returns>
        public async Task<ArcGISPortalItem> SaveAs(string folderId, string title, string tags, string summary, string description, Stream thumbnail)
        {
            if (!CanSaveAs)
            {
                return null;
            }
            // The item is created with empty JSON content and the chosen type keyword, and the
            // real content is written afterwards through SaveOperationView.
            var item = await Portal.AddOperationView(Portal.Instance, folderId, "{}", title, tags, summary, description,
                                                     thumbnail, this is TabletOperationViewModel ? TabletOperationViewModel.TypeKeyword : DesktopOperationViewModel.TypeKeyword);
            if (item == null)
            {
                return null;
            }
            var operationViewItem = new ESRI.ArcGIS.AppCore.ContentBrowser.PortalItemViewModel(item);
            await operationViewItem.GetData();
            var task = SaveOperationView(operationViewItem);
            var progressMessage = string.Format(StringResources.SavingMessage, operationViewItem.Title);
            bool? success = DialogManager.ShowDialog(new AppCore.Widgets.Dialogs.ProgressDialogViewModel(task, StringResources.Save, progressMessage), this);
            // Modified is cleared and the content item switched only when the progress dialog
            // returns true.
            if (!success.GetValueOrDefault() || (success == null))
            {
                return null;
            }
            Modified = false;
            // Switching the item makes HasBeenSaved, Title and CanSaveAs report the new item, so
            // later Save calls write to it in place.
            ContentItem = operationViewItem;
            ESRI.ArcGIS.AppCore.Infrastructure.Common.RecentItems.InstanceFor("RecentOperationViews").MakeRecent(ContentItem);
            return item;
        }

        protected virtual DockingLayout GetDockingLayout()
        {
            return null;
        }

        protected virtual TabletLayout GetTabletLayout()
        {
            return null;
        }

        /// <summary>
        /// Serializes the operation view and writes it to the content of the given item.
        /// </summary>
        /// <param name="item">The content item that receives the serialized operation view.</param>
        private async Task SaveOperationView(ESRI.ArcGIS.AppCore.ContentBrowser.PortalItemViewModel item)
        {
            var widgets = new List<Widget>();
            foreach (var widget in Widgets)
            {
                widgets.Add(widget.Widget);
            }

            // The layouts come from the subclass overrides and stay null where a subclass does not
            // supply one.
            var newOperationView = new OperationView
            {
                Interval = Interval,
                IntervalType = IntervalType,
                StandaloneDataSources = StandaloneDataSources.ToArray(),
                AddInIds = AddInIds.ToArray(),
                Widgets = widgets.ToArray(),
                TabletLayout = GetTabletLayout(),
                Layout = GetDockingLayout()
            };

            await item.UpdateContent(WebUtil.SaveObject(newOperationView));
        }

        public override IEnumerable<string> AddInIds
        {
            get
            {
                // A set, so an add-in used by several widgets or extensions is listed once; string
                // extensions are taken as ids verbatim, and other extensions are resolved through
                // AddInHelper.
                var ids = new HashSet<string>();
                foreach (WidgetViewModel widgetContainer in Widgets)
                {
                    var customWidget = widgetContainer as CustomWidgetViewModel;
                    if (customWidget != null && customWidget.CustomWidget.Adapter != null)
                    {
                        var id = AddInHelper.FindAddInId(customWidget.CustomWidget.Adapter.Visual);
                        if (!string.IsNullOrEmpty(id))
                        {
                            ids.Add(id);
                        }
                    }
                    var addinWidget = widgetContainer as AddinWidgetViewModel;
                    if (addinWidget != null && (!string.IsNullOrEmpty(addinWidget.AddinWidget.AddinId)))
                    {
                        ids.Add(addinWidget.AddinWidget.AddinId);
                    }
                    if (widgetContainer.Extensions != null)
                    {
                        foreach (var extension in widgetContainer.Extensions)
                        {
                            if (extension.GetType() == typeof(string))
                            {
                                ids.Add(extension.ToString());
                                continue;
                            }
                            var id = AddInHelper.FindAddInId(extension);
                            if (!string.IsNullOrEmpty(id))
                            {
                                ids.Add(id);
                            }
                        }
                    }
                }
                return ids;
            }
        }

        private static async Task<OperationView> LoadOperationView(PortalItemViewModel item)
        {
            try
            {
                if (string.IsNullOrEmpty(item.Data))
                {
                    await item.GetData();
                }
                // Install add-ins referenced by the operation view.
                var configInstaller = WebUtil.ReadObject<ConfigurationAddIns>(item.Data);
                if (configInstaller != null && configInstaller.AddInIds != null)
                {
                    await AddInHelper.Install(configInstaller.AddInIds, true);
                }
                var operationView = WebUtil.ReadObject<OperationView>(item.Data);
                // Parsed with the invariant culture so "1.2" reads the same under any locale;
                // "1.1" passes while "1.3" returns null.
                if (double.Parse(operationView.Version, CultureInfo.InvariantCulture) > 1.2)
                {
                    return null;
                }
                return operationView;
            }
            catch
            {
                return null;
            }
        }

        public void ShowAddWidgetDialog()
        {
            ShowAddWidgetDialog(true);
        }

        public void ManageRefreshSettings()
        {
            var dataSourceDialog = new RefreshSettingsDialogViewModel(this);
            DialogManager.ShowDialog(dataSourceDialog, MainViewModel.Instance);
        }

        public WidgetContainerViewModel ShowAddWidgetDialog(bool showDesktopWidgets)
        {
            var dialog = new AddWidgetDialogViewModel(this, showDesktopWidgets);
            bool? success = DialogManager.ShowDialog(dialog, MainViewModel.Instance);
            if (!success.GetValueOrDefault() || (success == null))
            {
                return null;
            }
            Widget widget;
            // A plain FrameworkElement selection is wrapped in a CustomWidget; a selection that is
            // neither this nor a Widget ends the method with null.
            if (dialog.SelectedWidget is FrameworkElement)
            {
                widget = new CustomWidget(dialog.SelectedWidget);
            }
            else
            {
                widget = dialog.SelectedWidget as Widget;
            }
            if (widget == null)
            {
                return null;
            }

            widget.Id = Guid.NewGuid().ToString();
            var widgetVM = WrapperFactory.CreateWrapper<WidgetViewModel>(widget);
          
            if (MainViewModel.Instance != null)
            {
                if (widgetVM.CanConfigure)
                {
                   // Cancelling configuration returns null before the widget is activated or any
                   // container is added.
                   if (!widgetVM.Configure(MainViewModel.Instance, GetDataSources()))
                   {
                       return null;
                   }
                }
            }
            // Activated and given its data sources as a loaded widget is.
            widgetVM.Activate();
            if (widgetVM.IsDataSourceProvider)
            {
                widgetVM.DataSources.CollectionChanged += DataSources_CollectionChanged;
            }
            UpdateDataSources(widgetVM);
            var widgetContainer = new WidgetContainerViewModel(widgetVM, this);
            // The container is added before it is hosted. The add marks the view modified and, for
            // a map widget in PerLayer mode, rebuilds the timer.
            WidgetContainers.Add(widgetContainer);
            HostWidget(widgetContainer);
            AssignWidgetColors();
            return widgetContainer;
        }

        protected virtual void AssignWidgetColors()
        {
        }

        protected virtual void UpdateWidgetColor(WidgetViewModel widgetVM)
        {
        }

        public override bool IsConfiguring
        {
            get { return _isConfiguring; }
            set
            {
                SetProperty(ref _isConfiguring, value, () => IsConfiguring);
            }
        }

        /// <summary>
        /// Setting false always stops the timer, even when the value is unchanged; a real change to
        /// true builds the timer and activates the proxy, and any real change shows the warnings.
        /// </summary>
        public override bool IsInitialized
        {
            get { return _isInitialized; }
            protected set
            {
                if (!value)
                {
                    StopTimer();
                }
                if (!SetProperty(ref _isInitialized, value, () => IsInitialized))
                {
                    return;
                }
                if (_isInitialized)
                {
                    SetupTimer();
                    OperationViewProxy.Instance.Activate();
                }
                ShowWarnings();
            }
        }

        private void StopTimer()
        {
            if (_timer == null)
            {
                return;
            }
            _timer.Stop();
            _timer.Tick -= TimerTick;
            // Per-layer intervals are prepared only in PerLayer mode, so only that mode clears them.
            if (IntervalType != IntervalType.PerLayer)
            {
                return;
            }

            var widgetVMs = Widgets.OfType<MapWidgetViewModel>();
            foreach (MapWidgetViewModel widgetViewModel in widgetVMs)
            {
                widgetViewModel.ClearPerLayerIntervals();
            }
        }

        /// <summary>
        /// Single mode refreshes everything every Interval seconds. PerLayer mode uses the GCD of all
        /// intervals, and a result of 0 leaves the timer stopped.
        /// </summary>
        private void SetupTimer()
        {
            // The timer and its Tick subscription are created once and reused; later calls only
            // stop it and set a new interval.
            if (_timer == null)
            {
                _timer = new DispatcherTimer();
                _timer.Tick += TimerTick;
            }
            else
            {
                _timer.Stop();
            }
            if (IntervalType == IntervalType.Single)
            {
                _timer.Interval = TimeSpan.FromSeconds(Interval);
                _timer.Start();
                return;
            }
            
            int interval = FindInterval();
            if (interval == 0)
            {
                return;
            }
            _timer.Interval = TimeSpan.FromSeconds(interval);
            _timer.Start();
        }

        /// <summary>
        /// Rebuilt by every FindInterval call with the tick length and Interval, and consulted on
        /// each PerLayer tick.
        /// </summary>
        private IntervalHelper StandAloneIntervalHelper { get; set; }
        private int FindInterval()
        {
            StandAloneIntervalHelper = null;
            // Interval is always part of the list, so standalone sources join the GCD with every
            // map layer interval.
            var intervals = new List<int> { Interval };
            IEnumerable<MapWidgetViewModel> mapWidgets = Widgets.OfType<MapWidgetViewModel>();

            foreach (MapWidgetViewModel mapWidget in mapWidgets)
            {
                if (mapWidget.Map == null)
                {
                    continue;
                }
                IList<int> mapIntervals = mapWidget.FindPerLayerIntervals();
                intervals.AddRange(mapIntervals);
            }

            int intervalsCount = intervals.Count();
            if (intervalsCount == 0)
            {
                return 0;
            }
            int timerInterval = 0;
            if (intervalsCount == 1)
            {
                timerInterval = intervals[0];
            }
            else
            {
                // For intervals 30, 45 and 60, GCD(30, 45) is 15 and GCD(15, 60) is 15, so the
                // timer ticks every 15 seconds.
                timerInterval = GCD(intervals.ToArray());
            }
            foreach (MapWidgetViewModel mapWidget in mapWidgets)
            {
                if (mapWidget.Map == null)
                {
                    continue;
                }
                // Each map widget is told the tick length so it can work out which layers are due
                // on a tick.
                mapWidget.PreparePerLayerIntervals(timerInterval);
            }
            StandAloneIntervalHelper = new IntervalHelper(timerInterval, null, Interval);
            return timerInterval;
        }

        private static int GCD(int[] numbers)
        {
            return numbers.Aggregate(GCD);
        }

        private static int GCD(int a, int b)
        {
            // Euclid's algorithm; GCD(0, 30) becomes GCD(30, 0) and returns 30, while all-zero
            // input returns 0, which leaves the timer stopped.
            return b == 0 ? a : GCD(b, a % b);
        }

        /// <summary>
        /// Calls a dialog to manage the add-ins associated with the view
        /// </summary>
        public void ManageAddIns()
        {
            var dialog = new AddInDialogViewModel();
            DialogManager.ShowDialog(dialog, MainViewModel.Instance);
        }

        /// <summary>
        /// Calls a dialog to manage the standalone data sources checked into the view 
        /// </summary>
        public void ManageDataSources()
        {
             var dataSourceDialog = new DataSourcesDialogViewModel(this);
            DialogManager.ShowDialog(dataSourceDialog, MainViewModel.Instance);
        }
       
        private IList<WidgetViewModel> GetDependentWidgets(WidgetViewModel widget)
        {
            // Map widgets also count the widgets whose MapConsumer names them as dependents.
            var result = ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.Util.GetDependentWidgets(widget, Widgets);
            if (widget is MapWidgetViewModel)
            {
                IList<WidgetViewModel> mapConsumers = FindMapConsumerWidgets(widget as MapWidgetViewModel, Widgets);
                if (mapConsumers.Count > 0)
                {
                    var list = new List<WidgetViewModel>(result);
                    list.AddRange(mapConsumers);
                    result = list;
                }
            }
            return result;
        }

        public bool HasDependentWidgets(WidgetViewModel widget)
        {
            return GetDependentWidgets(widget).Any();
        }

        /// <summary>
        /// Calls a dialog to remove a widget from the dashboard and the list of widget containers.
        /// </summary>
        public bool Remove(WidgetContainerViewModel widgetContainer, bool force = false)
        {
            if (!force)
            {
                // With no dependents the result is null and a plain yes or no message box decides;
                // a dialog that returns null also falls through to that message box.
                bool? result = PromptToRemoveWidget(widgetContainer.Widget);
                if (result.HasValue)
                {
                    if (!result.Value)
                    {
                        return false;
                    }
                }
                else if (MessageBoxResult.Yes != DialogManager.ShowMessageBox(StringResources.RemoveWidgetMessage,
                                        StringResources.RemoveWidgetCaption, MessageBoxButton.YesNo))
                {
                    return false;
                }
            }

            // The widget is deactivated before its container is removed; the removal marks the
            // view modified and may rebuild the timer.
            if (widgetContainer.Widget != null)
            {
                widgetContainer.Widget.Deactivate();
            }
            WidgetContainers.Remove(widgetContainer);
            AssignWidgetColors();
            return true;
        }

        private bool? PromptToRemoveWidget(WidgetViewModel widget)
        {
            var dependentWidgets = GetDependentWidgets(widget);
            if (!dependentWidgets.Any())
            {
                return null;
            }
            var dialog = new DependentWidgetsDialogViewModel(widget, dependentWidgets);
            return DialogManager.ShowDialog(dialog, this);
        }

        public void Configure(WidgetViewModel widgetViewModel)
        {

            if (!widgetViewModel.CanConfigure || MainViewModel.Instance == null)
            {
                return;
            }

            IList<DataSource> dataSources = GetDataSources();
            // A widget that requires a data source is not configured when none exist; the user is
            // told why instead.
            if (dataSources.Count < 1 && widgetViewModel.RequiresDataSource)
            {
                DialogManager.ShowMessageBox(StringResources.DataSourceRequiredMessage, StringResources.DataSourceRequiredCaption);
                return;
            }
            if (!widgetViewModel.Configure(MainViewModel.Instance, dataSources))
            {
                return;
            }
            Modified = true;
            // After a successful configure the view is marked modified, an initialized widget is
            // activated again, and the widget receives the sources it now consumes and a fresh
            // color.
            if (widgetViewModel.IsInitialized)
            {
                widgetViewModel.Activate();
            }
            UpdateDataSources(widgetViewModel);
            UpdateWidgetColor(widgetViewModel);
        }

        public bool CanShowDetails
        {
            get { return HasBeenSaved; }
        }

        public MenuBarViewModel MenuBar
        {
            get { return _menuBar; }
            set { SetProperty(ref _menuBar, value, () => MenuBar); }
        }

        public List<ESRI.ArcGIS.AppCore.ContentBrowser.PortalItemViewModel> RecentOperationViews
        {
            get; private set;
        }

        /// <summary>
        /// Non-null only between construction from a loaded view and the first Activate.
        /// </summary>
        protected OperationView OperationViewToLoad { get; set; }
    }
}
