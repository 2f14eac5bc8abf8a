/*
 * Hosts an add-in's web page inside a WebControl and links it to the operation view around it.
 * Activate installs the script handler, loads the page and hooks widget-container and data-source
 * collection events. AfterInitialize sets _initialized, and only after that are those events
 * posted to the page as messages. The page calls back through IAddinController: Initialize returns
 * its configuration and records consumed data sources, the feature-action methods fill a map of
 * object ids that drives the right-click menu, and ExecuteQuery keeps one cancellation source per
 * data source. Deactivate unhooks everything, cancels pending queries and disposes the control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ESRI.ArcGIS.AppCore.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Addins;
using ESRI.ArcGIS.Client.Geometry;
using AddinDS = ESRI.ArcGIS.AppCore.Widgets.Addins.AddinDatasource;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Tasks;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Addin
{
    class AddinWidgetViewModel : WidgetViewModel, IAddinController
    {
        #region members

        /// <summary>
        /// Ids of data sources the page consumes. Only the first entry is compared in
        /// DataSourceUpdated, and a non-empty list makes IsDataSourceConsumer true.
        /// </summary>
        private readonly List<string> _consumedDatasources = new List<string>();
        /// <summary>
        /// Object ids reported by the page, keyed by data source id. CanExecuteAction and
        /// ExecuteAction read only the first key the dictionary enumerates.
        /// </summary>
        private readonly Dictionary<string, List<int>> _featureActionObjectIds = new Dictionary<string, List<int>>();
        /// <summary>
        /// Holds the menu opened by the most recent right click.
        /// </summary>
        private ContextMenu _featureContextMenu;
        /// <summary>
        /// Proxy of the map whose drawing toolbar this add-in activated. While it is set,
        /// ActivateDrawingToolbar does nothing; DeActivateDrawingToolbar clears it.
        /// </summary>
        private MapWidgetProxy _toolbarMapWidgetProxy;
        /// <summary>
        /// Map widget ids whose MapExtentChanged event is hooked, so each map is subscribed at most
        /// once.
        /// </summary>
        private readonly List<string> _subscribedMapWidgetIds = new List<string>();
        /// <summary>
        /// At most one pending query per data source id. A new query for the same id cancels the
        /// previous one, and Deactivate cancels all of them.
        /// </summary>
        private Dictionary<string, CancellationTokenSource> _queryCtsSources; 
        /// <summary>
        /// Set by AfterInitialize, not by Initialize. Until then, collection events, data source
        /// updates and right clicks are ignored.
        /// </summary>
        private bool _initialized;

        #endregion

        #region constructor

        /// <summary>
        /// Widget must be assigned before CreateWebControl, because that method reads AddinWidget,
        /// which casts Widget.
        /// </summary>
        public AddinWidgetViewModel(AddinWidget widget)
        {
            _queryCtsSources  = new Dictionary<string, CancellationTokenSource>();
            Widget = widget;
            CreateWebControl();
        }

        #endregion

        #region public properties

        public string DisplayName
        {
            get { return AddinWidget.Caption; }
        }

        public WebControl WebControl { get; private set; }

        public string Url
        {
            get { return AddinWidget.AddinInfo.RuntimeInfo.Url; }
        }

        public AddinWidget AddinWidget
        {
            // Null when Widget is not an AddinWidget; every other member dereferences it without a
            // check.
            get { return Widget as AddinWidget; }
        }

        public List<FeatureActionViewModel> FeatureActions { get; private set; }

        private ICommand _executeActionCommand;

        // The feature menu (MapResources.xaml) runs its items through its placement target's
        // ExecuteActionCommand; the web control's data context is this view model.
        public ICommand ExecuteActionCommand
        {
            get
            {
                // The command is built lazily and reused. A parameter that is not a
                // FeatureActionViewModel is ignored, and CanExecuteAction is checked again at
                // execution time.
                return _executeActionCommand ?? (_executeActionCommand = new DelegateCommand(p =>
                {
                    var featureAction = p as FeatureActionViewModel;
                    if (featureAction != null && CanExecuteAction(featureAction))
                        ExecuteAction(featureAction);
                }));
            }
        }

        public FeatureActionViewModel DefaultFeatureAction { get; private set; }

        #endregion

        #region methods

        /// <summary>
        /// DefaultFeatureAction is assigned only when the widget has one configured; otherwise it
        /// keeps its earlier value. FeatureActions is always rebuilt from the widget's list.
        /// </summary>
        private void FindFeatureActions()
        {
            if (AddinWidget.DefaultFeatureAction != null)
                DefaultFeatureAction = FeatureActionViewModel.Create(AddinWidget.DefaultFeatureAction);

            FeatureActions = Util.FindFeatureActions(AddinWidget.FeatureActions);
        }

        /// <summary>
        /// Without AddinInfo no control is created and WebControl stays null, which is why Activate
        /// returns early in that case.
        /// </summary>
        private void CreateWebControl()
        {
            if (AddinWidget.AddinInfo == null)
                return;

            // AllowDebug is on only for local items; DisposePolicy.Terminated is set on the
            // control at creation.
            WebControl = new WebControl
                             {
                                 DisposePolicy = DisposePolicy.Terminated,
                                 AllowDebug = AddinWidget.AddinInfo.IsLocalItem
                             };

            // Raises the change notification so views bound to WebControl pick up the new
            // instance.
            NotifyPropertyChanged(() => WebControl);

            WebControl.MouseRightButtonUp += WebControl_MouseRightButtonUp;

            // When the operation view finishes initializing after this point,
            // OpView_PropertyChanged activates the script handler and then unhooks itself.
            OperationViewModel.Instance.PropertyChanged += OpView_PropertyChanged;
        }

        private void WebControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The menu is shown only after initialization and once the page has reported at least
            // one feature; otherwise every action would have nothing to work on.
            if (!_initialized || FeatureActions == null || _featureActionObjectIds.Count < 1)
                return;

            // The resource dictionary is loaded on every right click, and a menu is then picked
            // out of it by key.
            var dict = Application.LoadComponent(new Uri(@"/ESRI.ArcGIS.AppCore.Widgets;component/Resources/MapResources.xaml",
                UriKind.Relative)) as ResourceDictionary;

            ContextMenu contextMenu = null;

            //add device profile support (touch mode)
            var isTouchMode = AppSettings.Current.TouchMode;
            // The setting is compared as the exact string "true", so any other spelling selects
            // the regular menu.
            if (isTouchMode == "true")
            {
                contextMenu = dict["TouchFeatureActionContextMenu"] as ContextMenu;
            }
            else
            { 
                contextMenu = dict["FeatureActionContextMenu"] as ContextMenu;
            }
            contextMenu.PlacementTarget = WebControl;
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.RelativePoint;
            // A 2x2 rectangle at the click position relative to the control, combined with
            // RelativePoint placement, opens the menu at the pointer.
            contextMenu.PlacementRectangle = new Rect(e.GetPosition(WebControl), new Size(2, 2));
            contextMenu.IsOpen = true;

            _featureContextMenu = contextMenu;
        }

        /// <summary>
        /// Only Add and Remove are handled; Replace and Reset changes pass through without hooking
        /// or unhooking anything.
        /// </summary>
        private void WidgetContainers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (WidgetContainerViewModel newItem in e.NewItems)
                {
                    // Data sources of providers are hooked so their additions and removals reach
                    // the page through DataSources_CollectionChanged.
                    if (newItem.Widget.IsDataSourceProvider && newItem.Widget.DataSources != null)
                        newItem.Widget.DataSources.CollectionChanged += DataSources_CollectionChanged;

                    var widget = newItem.Widget as MapWidgetViewModel;

                    if (widget != null)
                        MapWidgetAdded(widget.Id);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (WidgetContainerViewModel oldItem in e.OldItems)
                {
                    if (oldItem.Widget.IsDataSourceProvider && oldItem.Widget.DataSources != null)
                        oldItem.Widget.DataSources.CollectionChanged -= DataSources_CollectionChanged;

                    var widget = oldItem.Widget as MapWidgetViewModel;

                    if (widget != null)
                        MapWidgetRemoved(widget.Id);
                }
            }
        }

        /// <summary>
        /// Forwards each added or removed data source id to the page. Other actions are ignored.
        /// </summary>
        private void DataSources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (DataSource newItem in e.NewItems)
                {
                    DataSourceAdded(newItem.Id);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (DataSource oldItem in e.OldItems)
                {
                    DataSourceRemoved(oldItem.Id);
                }
            }
        }

        /// <summary>
        /// Drops every "dataSourceConfigs" entry that points at the removed id, then tells the page
        /// about the removal.
        /// </summary>
        private void DataSourceRemoved(string dataSourceId)
        {
            if (!_initialized)
                return;

            if (AddinWidget.AddinInfo.ConfigurationInfo != null && AddinWidget.Configuration.ContainsKey("dataSourceConfigs"))
            {
                var dsConfigs = AddinWidget.Configuration["dataSourceConfigs"] as ArrayList;

                // Matches are gathered first and removed afterwards, because removing from the
                // ArrayList while the foreach enumerates it would throw.
                var removedItems = new List<object>();

                foreach (Dictionary<string, object> dsConfig in dsConfigs)
                {
                    if (dsConfig.ContainsKey("dataSourceId") && dsConfig["dataSourceId"].ToString() == dataSourceId)
                        removedItems.Add(dsConfig);
                }

                foreach (var item in removedItems)
                {
                    dsConfigs.Remove(item);
                }
            }

            ((IAddinScriptHandler)WebControl.ScriptHandler).PostMessage(new KeyValuePair<string, object>("dataSourceId", dataSourceId), "DataSourceRemoved");
        }

        /// <summary>
        /// The page receives the full map built by OperationViewProxy for the new source, not just
        /// its id.
        /// </summary>
        private void DataSourceAdded(string dataSourceId)
        {
            if (!_initialized)
                return;

            ((IAddinScriptHandler)WebControl.ScriptHandler).PostMessage(OperationViewProxy.Instance.GetDatasource(dataSourceId), "DataSourceAdded");
        }

        /// <summary>
        /// Posts only the removed map widget's id under "mapWidgetId".
        /// </summary>
        private void MapWidgetRemoved(string mapWidgetId)
        {
            if (!_initialized)
                return;

            ((IAddinScriptHandler)WebControl.ScriptHandler).PostMessage(new KeyValuePair<string, object>("mapWidgetId", mapWidgetId), "MapWidgetRemoved");
        }

        /// <summary>
        /// Posts the proxy's description of the new map widget.
        /// </summary>
        private void MapWidgetAdded(string mapWidgetId)
        {
            if (!_initialized)
                return;

            ((IAddinScriptHandler)WebControl.ScriptHandler).PostMessage(OperationViewProxy.Instance.GetMapWidget(mapWidgetId), "MapWidgetAdded");
        }

        /// <summary>
        /// Add-in widgets never offer the enlarge command.
        /// </summary>
        public override bool CanEnlarge
        {
            get { return false; }
        }

        /// <summary>
        /// Resets the per-activation state and rebuilds the feature actions before the page loads.
        /// Those actions are read by Initialize when the page calls it.
        /// </summary>
        public override void Activate()
        {
            if (AddinWidget.AddinInfo == null)
                return;

            _featureActionObjectIds.Clear();

            _consumedDatasources.Clear();

            FindFeatureActions();

            // A control that already has a handler only reloads its page; nothing is subscribed
            // again on this path.
            if (WebControl.ScriptHandler != null)
            {
                WebControl.RefreshCommand.Execute(null);
                return;
            }

            // The handler is in place before Source is set and the page starts loading. It gets
            // this view model as its controller together with the view-data and portal flags.
            WebControl.ScriptHandler = new AddinScriptHandler(this, AddinWidget.AddinInfo.UseDataFromView, AddinWidget.AddinInfo.AccessPortalServices);
            WebControl.Source = Url;
            
            // When the operation view is not ready yet, OpView_PropertyChanged performs this
            // activation later.
            if (OperationViewModel.Instance.IsInitialized)
                ((IScreen)WebControl.ScriptHandler).Activate();
            
            OperationViewModel.Instance.WidgetContainers.CollectionChanged += WidgetContainers_CollectionChanged;

            // Containers that already exist get their data sources hooked here. Existing map
            // widgets are not posted as added.
            foreach (WidgetContainerViewModel newItem in OperationViewModel.Instance.WidgetContainers)
            {
                if (newItem.Widget.IsDataSourceProvider && newItem.Widget.DataSources != null)
                    newItem.Widget.DataSources.CollectionChanged += DataSources_CollectionChanged;
            }
        }

        /// <summary>
        /// Map subscriptions and pending queries are released before the AddinInfo check, so they
        /// are cleared even for a widget without add-in info.
        /// </summary>
        public override void Deactivate()
        {
            UnSubscribeFromAllMapEvents();

            foreach (CancellationTokenSource ctx in _queryCtsSources.Values)
            {
                ctx.Cancel();
            }
            _queryCtsSources.Clear();

            if (AddinWidget.AddinInfo == null)
                return;

            if (_toolbarMapWidgetProxy != null)
            {
                // Closes the toolbar on the proxy it was opened on; the id passed is not used for
                // the lookup.
                DeActivateDrawingToolbar(_toolbarMapWidgetProxy.Id);
            }

            WebControl.MouseRightButtonUp -= WebControl_MouseRightButtonUp;

            foreach (WidgetContainerViewModel newItem in OperationViewModel.Instance.WidgetContainers)
            {
                if (newItem.Widget.IsDataSourceProvider && newItem.Widget.DataSources != null)
                    newItem.Widget.DataSources.CollectionChanged -= DataSources_CollectionChanged;
            }

            OperationViewModel.Instance.WidgetContainers.CollectionChanged -= WidgetContainers_CollectionChanged;

            OperationViewModel.Instance.PropertyChanged -= OpView_PropertyChanged;
            
            ((IScreen)WebControl.ScriptHandler).Deactivate();
            
            WebControl.Dispose();
            WebControl = null;
            NotifyPropertyChanged(() => WebControl);
            
            base.Deactivate();
        }

        public override bool IsDataSourceConsumer
        {
            // True while the page has consumed at least one data source through ConsumeDatasource
            // or Initialize.
            get { return _consumedDatasources.Count > 0; }
        }

        public override string[] DataSourceIds
        {
            get
            {
                // Null until both this widget and the operation view report initialized. After
                // that, consumed ids take precedence over the base list.
                if (!IsInitialized || !OperationViewModel.Instance.IsInitialized)
                    return null;

                if (_consumedDatasources.Count > 0)
                    return _consumedDatasources.ToArray();

                return base.DataSourceIds;
            }
        }

        public override void DataSourceUpdated(DataSource dataSource)
        {
            // Only the first consumed data source is forwarded, and only when the add-in may use
            // view data. The page gets the id, not the data.
            if (!_initialized || _consumedDatasources[0] != dataSource.Id || !AddinWidget.AddinInfo.UseDataFromView)
                return;

            ((AddinScriptHandler)WebControl.ScriptHandler).PostMessage(new KeyValuePair<string, object>("dataSourceId", dataSource.Id),"DataSourceUpdated");

            base.DataSourceUpdated(dataSource);
        }

        /// <summary>
        /// Reacts only to the IsInitialized change. It unhooks itself after the first activation,
        /// so the handler is activated once.
        /// </summary>
        private void OpView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyNameIs(() => OperationViewModel.Instance.IsInitialized))
                return;

            ((IScreen)WebControl.ScriptHandler).Activate();
            OperationViewModel.Instance.PropertyChanged -= OpView_PropertyChanged;
        }

        #endregion

        #region IAddinController implementation

        /// <summary>
        /// Called by the page through the script handler. It returns a dictionary describing the
        /// widget: type, configuration, data and portal flags, plus portal details only when portal
        /// access is allowed. For example, two feature actions and no default give "featureActions"
        /// with two entries and "supportDefaultFeatureAction" false.
        /// </summary>
        public Dictionary<string, object> Initialize(Dictionary<string, object> properties = null)
        {
            // Cleared first, so a repeated Initialize does not register the same configured data
            // sources twice.
            _consumedDatasources.Clear();

            // Sets the base flag read by DataSourceIds. Event forwarding still waits for
            // _initialized, which AfterInitialize sets.
            IsInitialized = true;

            var result = new Dictionary<string, object>();
            result.Add("type", CapabilityType.Widget.ToString());
            result.Add("configuration", AddinWidget.Configuration);
            result.Add("useDataFromView", AddinWidget.AddinInfo.UseDataFromView);
            result.Add("usePortalServices", AddinWidget.AddinInfo.AccessPortalServices);
            if (AddinWidget.AddinInfo.AccessPortalServices)
            {
                result.Add("portalUrl", Portal.OriginalUrl);
                result.Add("helperServices", Portal.HelperServices);
            }
            if (AddinWidget.AddinInfo.ConfigurationInfo != null)
            {
                if (AddinWidget.AddinInfo.ConfigurationInfo.RequireDataSource && AddinWidget.Configuration.ContainsKey("dataSourceConfigs"))
                {
                    var dsConfigs = AddinWidget.Configuration["dataSourceConfigs"] as ArrayList;
               
                    // Each configured id goes through ConsumeDatasource. That method records
                    // nothing when view data is not allowed, or when the proxy map lacks
                    // "dataSource".
                    foreach (Dictionary<string, object> dsConfig in dsConfigs)
                    {
                        if (dsConfig.ContainsKey("dataSourceId"))
                            ConsumeDatasource(dsConfig["dataSourceId"].ToString());
                    }
                }

                // This flag is reported only when configuration info exists, whereas the action
                // list below depends only on FeatureActions.
                result.Add("supportFeatureActions", FeatureActions != null && FeatureActions.Count > 0);
            }
            if (FeatureActions != null && FeatureActions.Count > 0)
            {
                var idString = new List<AddinFeatureAction>();
                foreach (FeatureActionViewModel faView in FeatureActions)
                {
                    idString.Add(new AddinFeatureAction(faView.Action));
                }
                result.Add("featureActions", idString);
            }
            result.Add("supportDefaultFeatureAction", DefaultFeatureAction != null);
            return result;
        }

        /// <summary>
        /// Opens the gate for forwarded events, then pushes an initial update for the first
        /// consumed data source, if there is one.
        /// </summary>
        public void AfterInitialize()
        {
            _initialized = true;

            if (_consumedDatasources.Count > 0)
                DataSourceUpdated(OperationViewModel.Instance.FindDataSource(_consumedDatasources[0]));
        }

        /// <summary>
        /// Repeated calls with the same id are ignored because of the id list, so ExtentChanged
        /// fires once per change.
        /// </summary>
        public void SubscribeToMapEvents(string mapWidgetId)
        {
            if (_subscribedMapWidgetIds.Contains(mapWidgetId))
                return;

            _subscribedMapWidgetIds.Add(mapWidgetId);

            var mapWidgetProxy = OperationViewProxy.Instance.GetMapWidgetProxy(mapWidgetId);
            mapWidgetProxy.MapExtentChanged += ExtentChanged;
        }

        public void UnSubscribeFromMapEvents(string mapWidgetId)
        {
            if (!_subscribedMapWidgetIds.Contains(mapWidgetId))
                return;

            _subscribedMapWidgetIds.Remove(mapWidgetId);

            var mapWidgetProxy = OperationViewProxy.Instance.GetMapWidgetProxy(mapWidgetId);
            mapWidgetProxy.MapExtentChanged -= ExtentChanged;
        }

        public void UnSubscribeFromAllMapEvents()
        {
            // Works on a copy, because UnSubscribeFromMapEvents removes ids from the list being
            // iterated.
            string[] idStrings = _subscribedMapWidgetIds.ToArray();

            foreach (string mapWidgetId in idStrings)
            {
                UnSubscribeFromMapEvents(mapWidgetId);
            }
        }

        /// <summary>
        /// Posts the map widget id and the new extent as JSON. The sender is cast to
        /// MapWidgetProxy, the type subscribed in SubscribeToMapEvents.
        /// </summary>
        private void ExtentChanged(object sender, ExtentEventArgs e)
        {
            var mapWidgetProxy = sender as MapWidgetProxy;
            var poseString = new Dictionary<string, object>();
            poseString.Add("mapWidgetId", mapWidgetProxy.MapWidgetViewModel.Widget.Id);
            poseString.Add("extent", e.NewExtent.ToJson());
            ((AddinScriptHandler)WebControl.ScriptHandler).PostMessage(poseString, "ExtentChanged");
        }

        /// <summary>
        /// Returns null when the add-in may not use view data. Otherwise it returns the proxy's map
        /// and records the Id of its "dataSource" entry; a repeated call records the id again.
        /// </summary>
        [AccessData]
        public Dictionary<string, object> ConsumeDatasource(string dataSourceId)
        {
            if (!AddinWidget.AddinInfo.UseDataFromView)
                return null;

            var dsMap = OperationViewProxy.Instance.GetDatasource(dataSourceId);

            if (dsMap.ContainsKey("dataSource"))
            {
                _consumedDatasources.Add(((AddinDS)dsMap["dataSource"]).Id);
            }

            NotifyPropertyChanged(() => IsDataSourceConsumer);

            return dsMap;
        }
        
        public override bool CanConfigure
        {
            get { return AddinWidget.AddinInfo != null; }
        }

        /// <summary>
        /// A cancelled dialog, false or null, leaves the widget unchanged and returns false.
        /// </summary>
        public override bool Configure(ViewModel owner, IList<DataSource> dataSources)
        {
            var dialog = new Config.AddinDialogViewModel(dataSources, AddinWidget);
            var result = DialogManager.ShowDialog(dialog, owner);

            if (result == false || result == null)
                return false;

            // On confirmation, map subscriptions are dropped before the widget takes over the
            // preview's caption, description, configuration and actions.
            UnSubscribeFromAllMapEvents();

            var previewWidget = dialog.PreviewWidget;

            AddinWidget.Caption = previewWidget.Caption;
            // An empty description is stored as null.
            AddinWidget.Description = string.IsNullOrEmpty(previewWidget.Description) ? null : previewWidget.Description;
            AddinWidget.Configuration = previewWidget.Configuration;
            AddinWidget.FeatureActions = previewWidget.FeatureActions;
            AddinWidget.DefaultFeatureAction = previewWidget.DefaultFeatureAction;

            return true;
        }

        public void FeatureActionFeaturesClear()
        {
            _featureActionObjectIds.Clear();
        }

        /// <summary>
        /// Removes one object id and drops the data source key once its list is empty. For example,
        /// {"ds1": [5, 7]}: removing 7 leaves [5], and removing 5 removes "ds1", so the right-click
        /// menu stays closed unless another key remains.
        /// </summary>
        public void FeatureActionFeatureRemoved(string dataSourceId, int objectId)
        {
            if (!_featureActionObjectIds.ContainsKey(dataSourceId) || _featureActionObjectIds[dataSourceId].Count < 1)
                return;

            if (_featureActionObjectIds[dataSourceId].Contains(objectId))
                _featureActionObjectIds[dataSourceId].Remove(objectId);

            if (_featureActionObjectIds[dataSourceId].Count <= 0)
                _featureActionObjectIds.Remove(dataSourceId);
        }

        public void FeatureActionFeaturesRemoved(string dataSourceId, ArrayList objectIds)
        {
            if (_featureActionObjectIds.ContainsKey(dataSourceId) && _featureActionObjectIds[dataSourceId].Count < 1)
                return;

            // Cast<int> throws InvalidCastException if an element is not a boxed int; each id goes
            // through the single-item removal.
            foreach (int objectId in objectIds.Cast<int>())
            {
                FeatureActionFeatureRemoved(dataSourceId, objectId);
            }
        }

        /// <summary>
        /// A null list is ignored, and the key's list is created on first use. AddRange does not
        /// remove duplicates: adding [3] twice to "ds1" gives [3, 3], and two graphics are later
        /// built for id 3.
        /// </summary>
        public void FeatureActionFeaturesAdded(string dataSourceId, ArrayList objectIds)
        {
            if (objectIds == null)
                return;

            if (!_featureActionObjectIds.ContainsKey(dataSourceId))
                _featureActionObjectIds.Add(dataSourceId, new List<int>());

            _featureActionObjectIds[dataSourceId].AddRange(objectIds.Cast<int>());
        }

        /// <summary>
        /// Uses the ids passed in, not the stored map. Each id becomes a Graphic carrying only the
        /// object id attribute.
        /// </summary>
        public void ExecuteDefaultFeatureAction(string dataSourceId, ArrayList objectIds)
        {
            if (DefaultFeatureAction == null)
                return;

            DataSource dataSource = OperationViewModel.Instance.FindDataSource(dataSourceId);
            
            if (dataSource == null || dataSource.FeatureLayer == null || objectIds.Count < 1)
                return;

            var features = new List<Graphic>();

            foreach (object objectId in objectIds)
            {
                var feature = new Graphic();
                feature.Attributes.Add(dataSource.ObjectIdField, objectId);
                features.Add(feature);
            }

            if (DefaultFeatureAction.CanExecute(dataSource, features))
                DefaultFeatureAction.Execute(dataSource, features);
        }

        /// <summary>
        /// Builds the same id-only graphics as ExecuteAction from the first stored data source. Any
        /// exception makes the answer false.
        /// </summary>
        public bool CanExecuteAction(FeatureActionViewModel featureAction)
        {
            try
            {
                var dataSourceId = _featureActionObjectIds.Keys.FirstOrDefault();

                if (dataSourceId == null)
                    return false;

                DataSource dataSource = OperationViewModel.Instance.FindDataSource(dataSourceId);

                if (dataSource == null || dataSource.FeatureLayer == null || _featureActionObjectIds[dataSourceId].Count < 1)
                    return false;

                var features = new List<Graphic>();

                foreach (int objectId in _featureActionObjectIds[dataSourceId])
                {
                    var feature = new Graphic();
                    feature.Attributes.Add(dataSource.ObjectIdField, objectId);
                    features.Add(feature);
                }

                return featureAction.CanExecute(dataSource, features);
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Mirrors CanExecuteAction without the check, so callers are expected to ask first, as
        /// ExecuteActionCommand does. Exceptions end the call without a result.
        /// </summary>
        public void ExecuteAction(FeatureActionViewModel featureAction)
        {
            try
            {
                var dataSourceId = _featureActionObjectIds.Keys.FirstOrDefault();

                if (dataSourceId == null)
                    return;

                DataSource dataSource = OperationViewModel.Instance.FindDataSource(dataSourceId);

                if (dataSource == null || dataSource.FeatureLayer == null || _featureActionObjectIds[dataSourceId].Count < 1)
                    return;

                var features = new List<Graphic>();

                foreach (int objectId in _featureActionObjectIds[dataSourceId])
                {
                    var feature = new Graphic();
                    feature.Attributes.Add(dataSource.ObjectIdField, objectId);
                    features.Add(feature);
                }

                featureAction.Execute(dataSource, features);
            }
            catch { }
        }

        /// <summary>
        /// Hands the text to the control through SendMessage.
        /// </summary>
        public void PostMessage(string message)
        {
            if (WebControl != null)
                WebControl.SendMessage = message;
        }

        /// <summary>
        /// Used for page queries. It cancels an earlier query still running for the same data
        /// source, then runs the new one with its own token.
        /// </summary>
        [AccessData]
        public async Task<Dictionary<string, object>> ExecuteQuery(string dataSourceId, IDictionary<string, object> query)
        {
            //invoke a cancel event if needed
            CancellationTokenSource previousCancellationSource = null;
            if (_queryCtsSources.ContainsKey(dataSourceId))
            {
                previousCancellationSource = _queryCtsSources[dataSourceId];              
            }
            if (previousCancellationSource != null)
            {
                previousCancellationSource.Cancel();                            
            }

            var dataSource = OperationViewModel.Instance.FindDataSource(dataSourceId);

            // The check comes after the previous query is cancelled, so an unknown id still
            // cancels a pending query for that id before throwing.
            if (dataSource == null)
                throw new InvalidOperationException("Datasource not found");

            //create a new cts & keep it for later use
            var cancellationTokenSource = new CancellationTokenSource();
            _queryCtsSources[dataSourceId] = cancellationTokenSource;

            //execute the addin proxy query
            var queryResult = await OperationViewProxy.Instance.ExecuteQuery(dataSource, query, cancellationTokenSource.Token);

            //dispose and drop the cts that we just used
            if (_queryCtsSources.ContainsKey(dataSourceId))
            {
                _queryCtsSources[dataSourceId].Dispose();
                _queryCtsSources.Remove(dataSourceId);
            }

            return queryResult;
        }

        /// <summary>
        /// Only one toolbar can be active at a time; further calls are ignored until
        /// DeActivateDrawingToolbar runs.
        /// </summary>
        public void ActivateDrawingToolbar(string mapWidgetId, ArrayList geometryTypes, string currentGeometryType,
            bool autoDeactivate, string message, IAddinScriptHandler addinScriptHandler)
        {
            if (_toolbarMapWidgetProxy != null)
                return;

            _toolbarMapWidgetProxy = OperationViewProxy.Instance.GetMapWidgetProxy(mapWidgetId);

            // Names are parsed case-insensitively: ["polygon", "Point"] becomes [Polygon, Point].
            // A name that matches no SketchShapeType makes Enum.Parse throw ArgumentException.
            var sketchShapeTypes =
                geometryTypes.ToArray().Select(
                    item => (SketchShapeType) Enum.Parse(typeof (SketchShapeType), item.ToString(), true)).ToList();

            // A null or empty current type maps to SketchShapeType.None.
            var currentSketchShapeType = string.IsNullOrEmpty(currentGeometryType)
                ? SketchShapeType.None
                : (SketchShapeType) Enum.Parse(typeof (SketchShapeType), currentGeometryType, true);

            _toolbarMapWidgetProxy.ActivateDrawingToolbar(sketchShapeTypes, currentSketchShapeType, autoDeactivate,
               message, addinScriptHandler);
        }

        /// <summary>
        /// Acts on the proxy stored at activation, whatever id is passed, and clears it so the
        /// toolbar can be activated again.
        /// </summary>
        public void DeActivateDrawingToolbar(string mapWidgetId)
        {
            if (_toolbarMapWidgetProxy == null)
                return;

            _toolbarMapWidgetProxy.DeActivateDrawingToolbar();
            _toolbarMapWidgetProxy = null;
        }

        #endregion
    }
}
