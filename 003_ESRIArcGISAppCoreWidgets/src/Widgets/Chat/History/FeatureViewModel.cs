/*
 * Backs a chat history entry that points to a shared map feature by its layer URL and object ID.
 * FeatureViewModel first finds the entry's layer among the map widget's feature-layer data
 * sources. It loads the feature itself lazily, with an object-ID query, the first time the click
 * button's or an action's enabled state is read. Each ChatFeatureActionViewModel wraps one feature
 * action and uses its parent's data source, feature and loading flags. A new map widget resets the
 * entry and repeats the lookup, and a loaded feature raises the enabled states again so bound
 * buttons refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using Client = ESRI.ArcGIS.Client;

using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Infrastructure;

using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History
{
    using Query = ESRI.ArcGIS.AppCore.Widgets.Query;
    /// <summary>
    /// Initialized and _loadingFeature together decide whether the feature still has to be queried:
    /// neither set means not yet, _loadingFeature means a query is running, Initialized means one
    /// has finished.
    /// </summary>
    class FeatureViewModel : ViewModel
    {
        private MessagingViewModel _messaging;

        private DataSource _dataSource;
        private bool _noDataSource;
        private Client.Graphic _graphic;

        /// <summary>
        /// Subscribes to the chat widget and the messaging view model, builds the action wrappers,
        /// and then looks up the data source, in that order.
        /// </summary>
        public FeatureViewModel(MessagingViewModel messaging, string Url, int OID, string featureName, Color color)
        {
            _messaging = messaging;
            TextColor = color;
            this.Url = Url;
            this.OID = OID;
            // The format gets the localized sent-a-feature phrase as its first argument and the
            // feature name as its second.
            this.MessageText = string.Format(Resources.Localization.StringResources.FeatureMessageFormat, StringResources.SentAFeature, featureName);
            this.Widget = _messaging.MainViewModel.ChatWidgetViewModel;
            Widget.Widget.PropertyChanged += Widget_PropertyChanged;

            _messaging.PropertyChanged += Messaging_PropertyChanged;

            FindFeatureActions();
            FindDataSource();
        }

        public ChatWidgetViewModel Widget { get; private set; }
        public string MessageText { get; private set; }
        public Color TextColor { get; internal set; }
        public string Url { get; internal set; }
        public int OID { get; internal set; }

        public DataSource DataSource 
        {
            get { return _dataSource; }
            private set { SetProperty(ref _dataSource, value, () => DataSource); }
        }

        public bool NoDataSource
        {
            get { return _noDataSource; }
            private set { SetProperty(ref _noDataSource, value, () => NoDataSource); }
        }

        public bool Initialized { get; set; }

        void FindFeatureActions()
        {
            // A new list is built each time; each wrapper subscribes to this entry's property
            // changes.
            FeatureActions = Util.FindFeatureActions(Widget.ChatWidget.FeatureActions).Select(action => new ChatFeatureActionViewModel(this, action)).ToList();
        }

        void Messaging_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of map widget matters here, because both the data source and the
            // feature come from that map.
            if (!e.PropertyNameIs(() => _messaging.MapWidget))
                return;

            // Clears all cached lookup state so the next enabled check starts a fresh query; with
            // no map widget the entry keeps a null DataSource with NoDataSource false.
            DataSource = null;
            NoDataSource = false;
            Feature = null;
            Initialized = false;

            if (_messaging.MapWidget == null)
                return;

            FindDataSource();

            foreach (ChatFeatureActionViewModel featureAction in this.FeatureActions)
                featureAction.NotifyPropertyChanged(() => featureAction.CanExecuteAction);
            // The click button's state is read again, which queries the entry's feature anew.
            NotifyPropertyChanged(() => IsClickEnabled);
        }

        public string ClickTooltip { get { return Widget.ChatWidget.ClickFeatureAction.GetDisplayName(); } }
        public string ClickImagePath { get { return Widget.ChatWidget.ClickFeatureAction.GetImagePath(); } }

        /// <summary>
        /// Reading this can start the query. Before the first query it returns true as a
        /// placeholder while InitFeature runs in the background, and that call's notification
        /// brings a second read with the real answer. After a query that found nothing it returns
        /// false.
        /// </summary>
        public bool IsClickEnabled
        {
            get
            {
                if (DataSource == null || Widget.ChatWidget.ClickFeatureAction == null)
                    return false;
                if (Feature == null && Initialized)
                    return false;
                if (Feature == null && !Initialized)
                {
                    InitFeature();
                    return true;
                }
                return Widget.ClickFeatureAction.CanExecute(DataSource, new[] { Feature });
            }
        }

        /// <summary>
        /// The tooltip and image follow the chosen click action, and a new set of actions replaces
        /// the wrapper list.
        /// </summary>
        void Widget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyNameIs(() => Widget.ChatWidget.ClickFeatureAction))
            {
                NotifyPropertyChanged(() => ClickTooltip);
                NotifyPropertyChanged(() => ClickImagePath);
            }
            else if (e.PropertyNameIs(() => Widget.ChatWidget.FeatureActions))
            {
                FindFeatureActions();
                NotifyPropertyChanged(() => this.FeatureActions);
            }
        }

        public List<ChatFeatureActionViewModel> FeatureActions { get; private set; }

        /// <summary>
        /// Queries the feature again on each click rather than trusting the cached Feature, and
        /// reads the click action from the main view model at that moment. When the feature is
        /// missing or the action refuses it, the cached feature is cleared and the button state is
        /// raised again.
        /// </summary>
        public async void ClickFeatureAction()
        {
            var currentFeatureAction = _messaging.MainViewModel.ChatWidgetViewModel.ClickFeatureAction;
            if (currentFeatureAction == null)
                return;

            var feature = await FindFeature();
            if (feature == null || !currentFeatureAction.CanExecute(DataSource, new[] { feature }))
            {
                Feature = null;
                NotifyPropertyChanged(() => IsClickEnabled);
                return;
            }

            currentFeatureAction.Execute(DataSource, new[] { feature });
        }

        /// <summary>
        /// Matches by exact layer URL; an entry whose URL matches no FeatureLayerDataSource on this
        /// map gets NoDataSource true and a null DataSource, so every enabled check returns false.
        /// </summary>
        internal void FindDataSource()
        {
            if (_messaging.MapWidget == null)
            {
                NoDataSource = true;
                return;
            }

            var dataSource = (from ds in _messaging.MapWidget.DataSources
                              where ds is FeatureLayerDataSource
                                  && ((FeatureLayerDataSource)ds).FeatureLayer.Url == Url
                              select ds).FirstOrDefault();
            if (dataSource != null)
                DataSource = (FeatureLayerDataSource)dataSource;
            else
                NoDataSource = true;
        }

        /// <summary>
        /// Returns null without querying when there is no data source or a query is already
        /// running, so overlapping callers never start a second query. For example, with object-ID
        /// field OBJECTID and OID 42 the where clause is "OBJECTID = 42".
        /// </summary>
        internal async Task<Client.Graphic> FindFeature()
        {
            if (DataSource == null || _loadingFeature)
                return null;

            _loadingFeature = true;

            var objectIdQuery = new Query
            { 
                WhereClause = string.Format("{0} = {1}", DataSource.FeatureLayer.LayerInfo.ObjectIdField, OID)
            };

            var result = await DataSource.ExecuteQuery(objectIdQuery);

            // Initialized is set even when nothing is found, which makes later enabled checks
            // return false instead of querying again.
            Initialized = true;
            _loadingFeature = false;

            if (result.Canceled || result.Features.Count == 0)
            {
                // A canceled or empty result marks the entry as having no data source, although
                // DataSource itself stays set.
                NoDataSource = true;
                return null;
            }

            return result.Features[0];
        }

        /// <summary>
        /// Started without awaiting from the enabled getters; repeated reads while a query runs
        /// stop at the guard.
        /// </summary>
        internal async void InitFeature()
        {
            if (Initialized || _loadingFeature)
                return;

            Feature = await FindFeature();

            NotifyPropertyChanged(() => IsClickEnabled);
        }

        bool _loadingFeature;
        public Client.Graphic Feature 
        { 
            get { return _graphic; }
            // Only a change to a non-null feature raises IsClickEnabled here, so code that clears
            // the feature raises the state itself.
            internal set
            {
                if (SetProperty(ref _graphic, value, () => Feature))
                {
                    if (_graphic != null)
                        NotifyPropertyChanged(() => IsClickEnabled);
                }
            }
        }
    }

    /// <summary>
    /// Created once for each feature action of the parent entry; mirrors the click button's logic
    /// for its own action.
    /// </summary>
    class ChatFeatureActionViewModel : ViewModel
    {
        public ChatFeatureActionViewModel(FeatureViewModel featureViewModel, ESRI.ArcGIS.AppCore.Widgets.FeatureActions.FeatureActionViewModel featureAction)
        {
            _featureViewModel = featureViewModel;
            this.FeatureAction = featureAction;

            _featureViewModel.PropertyChanged += FeatureViewModel_PropertyChanged;
        }

        public ESRI.ArcGIS.AppCore.Widgets.FeatureActions.FeatureActionViewModel FeatureAction { get; private set; }
        public string DisplayName { get { return this.FeatureAction.DisplayName; } }
        public string ImagePath { get { return this.FeatureAction.ImagePath; } }
        FeatureViewModel _featureViewModel;

        /// <summary>
        /// Same flow as the parent's click: a fresh query, a check of this action, then execution
        /// or clearing of the parent's cached feature.
        /// </summary>
        public async void ExecuteAction()
        {
            if (this.FeatureAction == null)
                return;

            var feature = await _featureViewModel.FindFeature();
            if (feature == null || !FeatureAction.CanExecute(_featureViewModel.DataSource, new[] { feature }))
            {
                _featureViewModel.Feature = null;
                NotifyPropertyChanged(() => CanExecuteAction);
                return;
            }

            FeatureAction.Execute(_featureViewModel.DataSource, new[] { feature });
        }

        /// <summary>
        /// Same three outcomes as IsClickEnabled, decided by the parent's data source, feature and
        /// Initialized flag.
        /// </summary>
        public bool CanExecuteAction
        {
            get
            {
                if (_featureViewModel.DataSource == null || FeatureAction == null)
                    return false;
                if (_featureViewModel.Feature == null && _featureViewModel.Initialized)
                    return false;
                if (_featureViewModel.Feature == null && !_featureViewModel.Initialized)
                {
                    _featureViewModel.InitFeature();
                    return true;
                }

                return FeatureAction.CanExecute(_featureViewModel.DataSource, new[] { _featureViewModel.Feature });
            }
        }

        /// <summary>
        /// Refreshes when the parent's feature loads; a cleared feature is signalled by
        /// ExecuteAction itself.
        /// </summary>
        void FeatureViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyNameIs(() => _featureViewModel.Feature))
                return;

            if (_featureViewModel.Feature != null)
                NotifyPropertyChanged(() => CanExecuteAction);
        }
    }
}
