/*
 * Backs the dialog that configures an add-in widget, working on a clone of the widget so that
 * edits stay off the passed-in instance. The configuration follows one of two paths. When the
 * add-in declares a configuration URL, an AddinScriptHandler is created with this object as its
 * controller, and the selections are passed to it as messages. Otherwise the data source and map
 * selections are written straight into the clone's Configuration dictionary. Two fields gate the
 * flow: _initialized holds back selection handling until setup is done, and _canAccept feeds
 * CanOk. Ok and Cancel both detach the caption listener and deactivate the script handler before
 * calling the base.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Addins;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client.Toolkit;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Addin.Config
{
    internal class AddinDialogViewModel : SingleDataSourceDialogViewModel, IAddinController
    {
        private bool _showDatasourceSelector;
        private bool _showFeatureActions;
        private bool _showDefaultFeatureAction;
        private bool _showDescription;
        private IList<DataSource> _dataSources;
        FeatureActionListViewModel _featureActionList;
        FeatureActionComboViewModel _featureActionCombo;
        private bool _canAccept = true;
        private bool _showMapSelector;
        private MapWidgetViewModel _selectedMapWidget;
        private bool _initialized;

        public AddinDialogViewModel(IList<DataSource> dataSources, AddinWidget widget)
        {
            _dataSources = dataSources;
            // The clone must be assigned first, because Url and every later step read
            // PreviewWidget rather than the widget argument.
            PreviewWidget = widget.Clone();
            PreviewWidget.PropertyChanged += PreviewWidget_PropertyChanged;

            if (!string.IsNullOrEmpty(Url))
            {
                // With a script-driven configuration, OK stays disabled until the script reports
                // readiness through ReadyToPersistConfig, or until a description, selection or
                // feature action change sets _canAccept again.
                _canAccept = false;
                AddinScriptHandler = new AddinScriptHandler(this, widget.AddinInfo.UseDataFromView, widget.AddinInfo.AccessPortalServices);
                AddinScriptHandler.Activate();
            }
            else
            {
                // Without a script, nothing has to wait, so DataSourceSelected and
                // MapWidgetSelected may write to the configuration from the start.
                _initialized = true;
            }

            var originalDescription = PreviewWidget.Description;
            // An empty caption marks a new widget. It gets the localized "new" prefix plus the
            // add-in title, and its fallback description becomes the add-in's own description.
            if (String.IsNullOrEmpty(PreviewWidget.Caption))
            {
                PreviewWidget.Caption = String.Format("{0} {1}", StringResources.New, widget.AddinInfo.Title);
                originalDescription = PreviewWidget.AddinInfo.Description;
            }

            if (widget.AddinInfo.ConfigurationInfo != null)
            {
                ShowFeatureActions = widget.AddinInfo.ConfigurationInfo.SupportFeatureActions;
                ShowDefaultFeatureAction = widget.AddinInfo.ConfigurationInfo.SupportDefaultFeatureAction;
                ShowDescription = widget.AddinInfo.ConfigurationInfo.RequireDescription;
                ShowMapSelector = widget.AddinInfo.ConfigurationInfo.RequireMapWidget;
            
                // The data source selector is shown only when the add-in uses data from the view
                // and its configuration requires a data source.
                ShowDatasourceSelector = widget.AddinInfo.UseDataFromView && widget.AddinInfo.ConfigurationInfo.RequireDataSource;                
            }

            // OnInitializing is called here only when no selector is shown; in the other case the
            // ShowDatasourceSelector setter has already passed a selector to the base Initialize.
            if (!ShowDatasourceSelector)
            {
                OnInitializing();
            }

            // This runs after OnInitializing. It fills the description only if one is required and
            // still empty, using the add-in's description for a new widget or the clone's earlier
            // value otherwise.
            if (ShowDescription && string.IsNullOrEmpty(PreviewWidget.Description))
            {
                PreviewWidget.Description = originalDescription;
            }
        }

        void PreviewWidget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // CanOk depends on a non-empty caption, so any caption edit has to refresh it.
            if (e.PropertyNameIs(() => PreviewWidget.Caption))
            {
                NotifyPropertyChanged(() => CanOk);
            }
        }

        public string DisplayName
        {
            get
            {
                return PreviewWidget.Caption;
            }
            set
            {
                PreviewWidget.Caption = value;
                NotifyPropertyChanged(() => DisplayName);
            }
        }

        public string Description
        {
            get
            {
                return PreviewWidget.Description;
            }
            set
            {
                PreviewWidget.Description = value;
                // Editing the description re-enables OK even while a script has not yet reported
                // readiness.
                _canAccept = true;
                NotifyPropertyChanged(() => Description);
                NotifyPropertyChanged(() => CanOk);
            }
        }

        public IAddinScriptHandler AddinScriptHandler { get; private set; }

        public AddinWidget PreviewWidget { get; private set; }

        public FeatureActionListViewModel FeatureActionList
        {
            get
            {
                return _featureActionList;
            }
            private set
            {
                SetProperty(ref _featureActionList, value, "FeatureActionList");
            }
        }

        public FeatureActionComboViewModel FeatureActionCombo
        {
            get
            {
                return _featureActionCombo;
            }
            private set
            {
                SetProperty(ref _featureActionCombo, value, "FeatureActionCombo");
            }
        }

        public string Url
        {
            get
            {
                if (PreviewWidget.AddinInfo.ConfigurationInfo == null)
                {
                    return null;
                }

                return PreviewWidget.AddinInfo.ConfigurationInfo.Url;
            }
        }


        public bool ShowTabOption
        {
            get
            {
                // The check is against null, not emptiness. An empty URL still shows the tab,
                // although the constructor creates no script handler for it.
                return Url != null || ShowFeatureActions;
            }
        }

        public bool ShowDatasourceSelector
        {
            get
            {
                return _showDatasourceSelector;
            }
            // No change notification is raised here. Setting true builds a selector over the
            // supplied data sources and hands it to the base, preselecting the id saved in the
            // configuration (or null).
            private set
            {
                _showDatasourceSelector = value;
                if (!_showDatasourceSelector)
                {
                    return;
                }

                var vm = new DataSourceSelectorViewModel(_dataSources, null);
                Initialize(vm, GetSelectedDatasourceId());
            }
        }

        public bool ShowDescription
        {
            get { return _showDescription; }
            private set
            {
                SetProperty(ref _showDescription, value, "ShowDescription");
            }
        }

        public bool ShowFeatureActions
        {
            get { return _showFeatureActions; }
            private set
            {
                SetProperty(ref _showFeatureActions, value, "ShowFeatureActions");
            }
        }


        public bool ShowDefaultFeatureAction
        {
            get { return _showDefaultFeatureAction; }
            private set
            {
                SetProperty(ref _showDefaultFeatureAction, value, "ShowDefaultFeatureAction");
            }
        }

        public List<MapWidgetViewModel> MapWidgets
        {
            get
            {
                var maps = new List<MapWidgetViewModel>();
                // The list is rebuilt on every read from the shared operation view model and keeps
                // only the map widget view models.
                foreach (WidgetViewModel wvm in OperationViewModel.Instance.Widgets)
                {
                    if (wvm is MapWidgetViewModel )
                    {
                        maps.Add(wvm as MapWidgetViewModel);
                    }
                }
                return maps;
            }
        }

        public MapWidgetViewModel SelectedMapWidget
        {
            get
            {
                return _selectedMapWidget;
            }
            set
            {
                // The selection is forwarded only when SetProperty reports that the value actually
                // changed.
                if (SetProperty(ref _selectedMapWidget, value, "SelectedMapWidget"))
                {
                    MapWidgetSelected();
                }
            }
        }

        public bool ShowMapSelector
        {
            get
            {
                return _showMapSelector;
            }
            private set
            {
                SetProperty(ref _showMapSelector, value, "ShowMapSelector");
                if (!_showMapSelector)
                {
                    return;
                }
                // Preselects the map widget saved under mapWidgetId, or else the first map widget
                // available.
                SelectedMapWidget = GetSelectedMapWidget();
            }
        }

        public override bool IsDataSourceValid
        {
            get
            {
                // Without a data source selector, the data source never blocks OK.
                if (!ShowDatasourceSelector)
                {
                    return true;
                }
                return base.IsDataSourceValid;
            }
        }

        public override bool CanOk
        {
            get
            {

                return _canAccept && IsDataSourceValid && !String.IsNullOrEmpty(PreviewWidget.Caption);

            }
        }

        public override void Ok()
        {
            // Unsubscribing first keeps later caption changes on the clone from raising CanOk
            // after the dialog closes.
            PreviewWidget.PropertyChanged -= PreviewWidget_PropertyChanged;
            // The feature action view models exist only when ShowFeatureActions was true during
            // OnInitializing, which matches this guard.
            if (ShowFeatureActions)
            {
                PreviewWidget.FeatureActions = FeatureActionList.GetIncludedFeatureActions();
                PreviewWidget.DefaultFeatureAction = FeatureActionCombo.SelectedFeatureAction.FeatureAction;
            }
            if (AddinScriptHandler != null)
            {
                AddinScriptHandler.Deactivate();
            }
            else
            {
                // In the direct path, the final selections are written into the configuration once
                // more before the base completes OK.
                DataSourceSelected();
                MapWidgetSelected();
            }
            base.Ok();
        }

        public override void Cancel()
        {
            PreviewWidget.PropertyChanged -= PreviewWidget_PropertyChanged;
            if (AddinScriptHandler != null)
            {
                AddinScriptHandler.Deactivate();
            }

            base.Cancel();
        }

        public Dictionary<string, object> Initialize()
        {
            // Keys are matched case-insensitively, so "Configuration" and "configuration" are
            // treated as the same entry.
            Dictionary<string, object> result = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

            // An empty configuration on an add-in that requires a data source is seeded with a
            // dataSourceConfigs list holding one empty dictionary, giving the script an entry to
            // fill.
            if (PreviewWidget.AddinInfo.ConfigurationInfo != null &&
                PreviewWidget.AddinInfo.ConfigurationInfo.RequireDataSource &&
                PreviewWidget.Configuration.Count <= 0)
            {
                var dataSourceConfigs = new ArrayList();
                dataSourceConfigs.Add(new Dictionary<string, object>());

                PreviewWidget.Configuration.Add("dataSourceConfigs", dataSourceConfigs);
            }

            result.Add("configuration", PreviewWidget.Configuration);
            // The enum name lowercased, so this value is "widget".
            result.Add("type", CapabilityType.Widget.ToString().ToLower());
            result.Add("useDataFromView", PreviewWidget.AddinInfo.UseDataFromView);
            result.Add("usePortalServices", PreviewWidget.AddinInfo.AccessPortalServices);
            // Portal details are added only when the add-in is allowed to access portal services.
            if (PreviewWidget.AddinInfo.AccessPortalServices)
            {
                result.Add("portalUrl", Portal.OriginalUrl);
                result.Add("helperServices", (Dictionary<string, object>)Portal.HelperServices);
            }

            return result;
        }

        public void AfterInitialize()
        {
            // Marks setup as finished and then pushes the current data source and map selections,
            // which the guarded handlers skipped until now.
            _initialized = true;
            DataSourceSelected();
            MapWidgetSelected();
        }

        public async void ReadyToPersistConfig(bool canAccept)
        {
            _canAccept = canAccept;
            // CanOk is refreshed before the await, so the OK state follows the script's flag at
            // once.
            NotifyPropertyChanged(() => CanOk);
            if (_canAccept)
            {
                // The method is async void, so any failure in UpdateConfig is discarded here
                // rather than escaping to the caller.
                try { await UpdateConfig(); }
                catch { }
            }
        }
        
        public string SendMessage
        {
            get;
            private set;
        }

        public void PostMessage(string message)
        {
            // Stores the message and raises the change notification so that anything bound to
            // SendMessage sees the new value.
            SendMessage = message;
            NotifyPropertyChanged(() => SendMessage);
        }

        protected override void OnDataSourceUpdated(DataSource previousDataSource)
        {
            // A data source change in the base selector takes the same path as a user selection.
            DataSourceSelected();
        }

        protected override void OnInitializing()
        {
            if (!ShowFeatureActions)
            {
                return;
            }
            FeatureActionList = new FeatureActionListViewModel(PreviewWidget.FeatureActions);
            // Changes to the included feature actions are copied to the clone as soon as they
            // happen; the default action is read from the combo only in Ok.
            FeatureActionList.FeatureActionsUpdated += FeatureActionsUpdated;

            FeatureActionCombo = new FeatureActionComboViewModel(PreviewWidget.DefaultFeatureAction);
        }

        private void MapWidgetSelected()
        {
            // Nothing happens before initialization finishes, when no map selector is shown, or
            // when no map widget is selected.
            if (!_initialized || !ShowMapSelector || SelectedMapWidget == null)
            {
                return;
            }
            if (AddinScriptHandler != null)
            {
                // With a script handler, the id is only sent as a message, and only once the
                // base's IsInitialized is true; the configuration itself is left to the script.
                if (IsInitialized)
                {
                    AddinScriptHandler.PostMessage(new KeyValuePair<string, object>("mapWidgetId", SelectedMapWidget.Id), "MapWidgetSelected");
                }
                return;
            }
            // Adds mapWidgetId if it is missing and overwrites it otherwise, so the configuration
            // holds exactly one map id.
            if (PreviewWidget.Configuration.ContainsKey("mapWidgetId"))
            {
                PreviewWidget.Configuration["mapWidgetId"] = SelectedMapWidget.Id;
            }
            else
            {
                PreviewWidget.Configuration.Add("mapWidgetId", SelectedMapWidget.Id);
            }
            _canAccept = true;
            NotifyPropertyChanged(() => CanOk);
        }

        private void DataSourceSelected()
        {
            if (!_initialized || !ShowDatasourceSelector)
            {
                return;
            }

            if (AddinScriptHandler != null)
            {
                if (IsInitialized)
                {
                    AddinScriptHandler.PostMessage(new KeyValuePair<string, object>("dataSourceId", DataSource.Id), "DataSourceSelected");
                }
                return;
            }

            // Any existing list is replaced. Choosing data source "ds1" leaves dataSourceConfigs
            // as a one-element list containing {dataSourceId: "ds1"}, dropping any other entries.
            if (PreviewWidget.Configuration.ContainsKey("dataSourceConfigs"))
            {
                PreviewWidget.Configuration.Remove("dataSourceConfigs");
            }

            ArrayList dataSourceConfigs = new ArrayList();

            Dictionary<string, object> dsConfig = new Dictionary<string, object>();
            dsConfig.Add("dataSourceId", DataSource.Id);

            dataSourceConfigs.Add(dsConfig);

            PreviewWidget.Configuration.Add("dataSourceConfigs", dataSourceConfigs);

            _canAccept = true;
            NotifyPropertyChanged(() => CanOk);
        }

        private void FeatureActionsUpdated(object sender, EventArgs e)
        {
            // The widget's list is replaced with the items currently marked as included.
            PreviewWidget.FeatureActions = FeatureActionList.GetIncludedFeatureActions();
            _canAccept = true;
            NotifyPropertyChanged(() => CanOk);
        }

        private async Task UpdateConfig()
        {
            // Asks the script for its current configuration. A null result, a missing
            // configuration key, or a value that is not a string-keyed dictionary leaves
            // PreviewWidget.Configuration null.
            var result = await AddinScriptHandler.PostMessageAsync(null, "UpdateConfig");
            if (result != null && result.ContainsKey("configuration"))
            {
                PreviewWidget.Configuration = result["configuration"] as Dictionary<string, object>;
            }
            else
            {
                PreviewWidget.Configuration = null;
            }
        }

        private string GetSelectedDatasourceId()
        {
            // Returns the dataSourceId of the first entry that has one, or null when there is no
            // list or no entry with an id.
            if (PreviewWidget.Configuration.ContainsKey("dataSourceConfigs"))
            {
                var dsconfigs = PreviewWidget.Configuration["dataSourceConfigs"] as ArrayList;
                foreach (Dictionary<string, object> dsconfig in dsconfigs)
                {
                    if (dsconfig.ContainsKey("dataSourceId"))
                    {
                        return dsconfig["dataSourceId"] as string;
                    }
                }
            }
            return null;
        }

        private MapWidgetViewModel GetSelectedMapWidget()
        {
            if (PreviewWidget.Configuration.ContainsKey("mapWidgetId"))
            {
                // Saved ids are compared by their string form. A saved id that matches no current
                // map widget yields null instead of falling back to the first map.
                return MapWidgets.FirstOrDefault(mw => mw.Id == PreviewWidget.Configuration["mapWidgetId"].ToString());
            }
            return MapWidgets.FirstOrDefault();
        }
    }
}
