/*
 * Drives the results page for one query: Activate copies the current query's name, count and
 * failure state into bindable properties, finds the map widget and a matching selection data
 * source, and subscribes to the query's property changes. Deactivate cancels any fetch,
 * unsubscribes and removes the results layer. The zoom, select and show actions all go through
 * GetCurrentResults, which fetches object ids and geometry from the widget's results data source
 * once and caches the graphics in _currentResults until Deactivate clears them. The Can*
 * properties combine map availability, a positive result count, the shown state and the fetching
 * flag, and bindings are told to re-read them when those inputs change.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Mapping;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Resources;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
    /// <summary>
    /// This class handles the binding and logic behind the display of results for a given query.  There will be an instance of this class
    /// for each query that is executed, defined by the item in the Query List to which the results belong.
    /// </summary>
    class QueryResultsViewModel : ViewModel, IScreen, IPage
    {
        /// <summary>
        /// Layer id passed to MappingUtils.CreateFeedbackLayer when the results graphics layer is
        /// first created on the map.
        /// </summary>
        private const String ResultsGraphicsLayer = "QueryResultsGraphics";

        /// <summary>
        /// Owning widget view model; it supplies CurrentQuery, the query widget's data sources, and
        /// the navigation and execution methods this page calls.
        /// </summary>
        private readonly QueryWidgetViewModel _widgetViewModel;

        public QueryResultsViewModel(QueryWidgetViewModel widgetViewModel)
        {
            _widgetViewModel = widgetViewModel;
        }

        private string _caption;
        public String Caption {
            get { return _caption; }
            private set
            {
                // Only set Caption and notify if this is a new value
                if (!SetProperty(ref _caption, value)) return;
            }
        }

        private DateTime _lastExecuted;
        /// <summary>
        /// The time that this query was last executed.
        /// </summary>
        public DateTime LastExecuted
        {
            get { return _lastExecuted; }
            private set
            {
                if (!SetProperty(ref _lastExecuted, value)) return;
            }
        }

        private int _resultCount;
        /// <summary>
        /// The number of results that the query returned (-1 If it failed).
        /// </summary>
        public int ResultCount
        {
            get { return _resultCount; }
            private set
            {
                // Zoom and select availability depend on a positive count, so bindings are told to
                // re-read them.
                if (!SetProperty(ref _resultCount, value)) return;
                NotifyPropertyChanged(() => CanZoomToResults);
                NotifyPropertyChanged(() => CanSelect);
            }
        }

        private bool _executeFailed;
        public bool ExecuteFailed
        {
            get { return _executeFailed; }
            private set
            {
                if (!SetProperty(ref _executeFailed, value)) return;
            }
        }

       
        /// <summary>
        /// Set by Activate from the input data source and cleared by Deactivate; while it is null,
        /// ShowMapActions is false and all four map actions are disabled.
        /// </summary>
        private MapWidgetViewModel _mapWidget;

        public bool ShowMapActions
        {
            get
            {
                return _mapWidget != null;
            }
        }

        public bool LimitToCurrentExtent
        {
            get
            {
                // Reads and writes straight through to the current query; while this page is
                // active, a change here re-executes the query through
                // CurrentQuery_PropertyChanged.
                return _widgetViewModel.CurrentQuery.LimitToCurrentExtent;
            }
            set
            {
                _widgetViewModel.CurrentQuery.LimitToCurrentExtent = value;
            }
        }

        /// <summary>
        /// Used to determine whether the ability to limit a query to the current extent should be present.
        /// Since filters are defined at the widget level, we need to check to see whether the widget overrides this
        /// preference.
        /// </summary>
        public bool CanLimitToCurrentExtent
        {
            get
            {
                // True unless the results source's parent is a FilteredFeatureLayerDataSource
                // whose filter already uses the current extent; for example, a null results source
                // or a parent of another type gives true.
                return _widgetViewModel.QueryWidget.ResultsDataSource == null ||
                       _widgetViewModel.QueryWidget.ResultsDataSource.ParentDataSource == null ||
                       !(_widgetViewModel.QueryWidget.ResultsDataSource.ParentDataSource is FilteredFeatureLayerDataSource) ||
                       !((FilteredFeatureLayerDataSource) _widgetViewModel.QueryWidget.ResultsDataSource.ParentDataSource).Filter.UseCurrentExtent;
            }
        }

        public void GoBack()
        {
            _widgetViewModel.ShowListPanel();
        }

        public void ReExecuteQuery()
        {
            // Passes true as the second argument, whereas the extent-change handler passes false.
            _widgetViewModel.ExecuteQuery(_widgetViewModel.CurrentQuery, true);
        }

        public bool CanZoomToResults 
        {
            get { return ShowMapActions && ResultCount > 0 && !IsGettingResults; }
        }
       
        public async void ZoomToResults()
        {
            // Fetches and caches graphics on first use; it returns false on cancellation or when
            // no features came back.
            var haveResults = await GetCurrentResults();
            if (!haveResults) return;
            // Constructed with null and executed only if CanExecute accepts the results data
            // source and the cached graphics.
            var zoomToAction = new ZoomToActionViewModel(null);
            if (zoomToAction.CanExecute(_widgetViewModel.QueryWidget.ResultsDataSource, _currentResults))
                zoomToAction.Execute(_widgetViewModel.QueryWidget.ResultsDataSource, _currentResults);
        }

        public bool CanSelect
        {
            get { return ShowMapActions && ResultCount > 0 && _selectionDataSource != null  && !IsGettingResults;}
        }

        public async void Select()
        {
            var haveResults = await GetCurrentResults();
            if (!haveResults) return;
            // Maps each cached graphic to its integer object id using the selection source's id
            // field, which relies on CanSelect's non-null _selectionDataSource check.
            _mapWidget.SelectGraphics(_selectionDataSource, _currentResults.Select(GetObjectId));
        }

        
        public bool AreResultsShown
        {
            get { return _widgetViewModel.CurrentQuery.ShowResultsOnMap; }
            private set
            {
                // Stored on the current query rather than here, and Deactivate leaves it alone, so
                // Activate can read it to restore the shown state.
                _widgetViewModel.CurrentQuery.ShowResultsOnMap = value;
                NotifyPropertyChanged(()=>AreResultsShown);
                NotifyPropertyChanged(() => CanShowResults);
                NotifyPropertyChanged(() => CanHideResults);
            }
        }

        public bool CanShowResults
        {
            get { return ShowMapActions && ResultCount > 0 && !AreResultsShown && !IsGettingResults; }
        }

        public async void ShowResults()
        {
            var haveResults = await GetCurrentResults();
            if (!haveResults) return;

            // Created lazily on the map and reused until Deactivate removes it.
            if (_graphicsLayer == null)
                _graphicsLayer = MappingUtils.CreateFeedbackLayer(_mapWidget.Map, ResultsGraphicsLayer);
            // The cached graphics already carry the default symbols assigned in GetCurrentResults.
            foreach (var graphic in _currentResults)
                _graphicsLayer.Graphics.Add(graphic);
            AreResultsShown = true;
        }

        public bool CanHideResults
        {
            get { return ShowMapActions && ResultCount > 0 && AreResultsShown && !IsGettingResults; }
        }

        public void HideResults()
        {
            // Only the graphics are cleared; the layer stays on the map for a later ShowResults.
            if (_graphicsLayer != null) _graphicsLayer.ClearGraphics();
            AreResultsShown = false;
        }

        private bool _isGettingResults;
        public bool IsGettingResults
        {
            get { return _isGettingResults; }
            private set
            {
                // Every map action's availability includes !IsGettingResults, so all four are
                // re-notified to disable them during a fetch and enable them again after it.
                if (!SetProperty(ref _isGettingResults, value)) return;
                NotifyPropertyChanged(() => CanZoomToResults);
                NotifyPropertyChanged(() => CanSelect);
                NotifyPropertyChanged(() => CanShowResults);
                NotifyPropertyChanged(() => CanHideResults);

            }
        }
        /// <summary>
        /// Selection source on the map whose parent is the widget's input data source; null when
        /// none exists, which disables Select.
        /// </summary>
        private FeatureSelectionDataSource _selectionDataSource; 
        private GraphicsLayer _graphicsLayer;

        public void Activate()
        {
            // Every time we activate, we need to refresh all of this in case anything has changed
            Caption = string.Format(StringResources.QueryResultsCaptionFormat,_widgetViewModel.CurrentQuery.Query.Name);
            // Set to the moment of activation.
            LastExecuted = DateTime.Now;
            ResultCount = _widgetViewModel.CurrentQuery.ResultCount;
            // The query stores -1 as its count when execution failed.
            ExecuteFailed = _widgetViewModel.CurrentQuery.ResultCount == -1;
            // Must run before GetSelectionDataSource, which searches this map widget's data
            // sources and returns null without it.
            _mapWidget = MapWidgetViewModel.Find(_widgetViewModel.InputDataSource);
            _selectionDataSource = GetSelectionDataSource();
            // ShowResults is async void and is not awaited, so Activate goes on while results may
            // still be loading.
            if (_widgetViewModel.CurrentQuery.ShowResultsOnMap) ShowResults();
            // Refresh all properties we need to to make sure we're showing the most recent state
            NotifyPropertyChanged(() => ShowMapActions);
            NotifyPropertyChanged(() => CanZoomToResults);
            NotifyPropertyChanged(() => CanSelect);
            NotifyPropertyChanged(() => CanShowResults);
            NotifyPropertyChanged(() => CanHideResults);
            // Added on each Activate and removed in Deactivate; the two must stay paired, since a
            // repeated += would make the handler run more than once per change.
            _widgetViewModel.CurrentQuery.PropertyChanged += CurrentQuery_PropertyChanged;
        }

        public void Deactivate()
        {
            // Stops any fetch still in progress and clears the fetching flag so actions are not
            // left disabled.
            if (_query != null) _query.Cancel();
            IsGettingResults = false;
            _widgetViewModel.CurrentQuery.PropertyChanged -= CurrentQuery_PropertyChanged;
            if (_graphicsLayer != null)
            {
                _graphicsLayer.ClearGraphics();
                // Uses _mapWidget, so this block must run before _mapWidget is cleared below.
                _mapWidget.Map.Layers.Remove(_graphicsLayer);
                _graphicsLayer = null;
            }
            // Clearing the cache makes actions after the next activation fetch fresh results.
            _currentResults = null;
            _mapWidget = null;
            _selectionDataSource = null;
        }

        private FeatureSelectionDataSource GetSelectionDataSource()
        {
            if (_mapWidget == null) return null;
            // Returns the first match in the map widget's data source order.
            foreach (DataSource d in _mapWidget.DataSources)
            {
                if (d is FeatureSelectionDataSource &&
                    ((FeatureSelectionDataSource) d).ParentDataSource == _widgetViewModel.InputDataSource)
                    return d as FeatureSelectionDataSource;
            }
            return null;
        }

        void CurrentQuery_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change to LimitToCurrentExtent re-executes the query, passing false; other
            // property changes are ignored.
            if (e.PropertyNameIs(() => _widgetViewModel.CurrentQuery.LimitToCurrentExtent))
                _widgetViewModel.ExecuteQuery(_widgetViewModel.CurrentQuery, false);
        }

        public int PageNumber
        {
            // Fixed page index for this results page.
            get { return 3; }
        }
        #region Feature Results

        /// <summary>
        /// Query object that is created once and reused for every later fetch.
        /// </summary>
        private ESRI.ArcGIS.AppCore.Widgets.Query _query;

        private async System.Threading.Tasks.Task<bool> GetCurrentResults()
        {
            // Cached results skip the fetch; the cache lives until Deactivate.
            if (_currentResults != null) return true;

            IsGettingResults = true;

            // An existing query is cancelled and the same object is run again; otherwise one is
            // built that asks only for the results source's object id field, plus geometry.
            if (_query != null) _query.Cancel(); else _query = new ESRI.ArcGIS.AppCore.Widgets.Query {Fields = new[] {_widgetViewModel.QueryWidget.ResultsDataSource.ObjectIdField}, ReturnGeometry = true};
            var result = await _widgetViewModel.QueryWidget.ResultsDataSource.ExecuteQuery(_query);

            // Check for cancelled
            if (result.Canceled)
            {
                IsGettingResults = false;
                return false;
            }

            // Features may be null; then nothing is cached and false is returned, so the next call
            // tries again.
            _currentResults = result.Features;

            if (_currentResults != null)
            {
                // Each graphic gets a symbol by geometry type before it is used, replacing any
                // symbol it had.
                foreach (var g in _currentResults)
                    g.Symbol = GetDefaultSymbol(g.Geometry);
            }

            IsGettingResults = false;
            return _currentResults != null;
        }

        private Symbol GetDefaultSymbol(Geometry geometry)
        {
            // Polygons get the fill symbol, polylines the line symbol, and any other geometry,
            // null included, the marker symbol.
            if (geometry is Polygon)
                return FeatureFillSymbol;
            if (geometry is Polyline)
                return FeatureLineSymbol;
            return FeatureMarkerSymbol;
        }



        private IList<Graphic> _currentResults;
        private Symbol _markerSymbol;
        private Symbol FeatureMarkerSymbol
        {
            // Loaded from the shared resource dictionary on first use; if the entry is missing or
            // is not a Symbol, it stays null and the lookup repeats on the next access.
            get { return _markerSymbol ?? (_markerSymbol = AppResources.Dictionary["QueryResultMarkerSymbol"] as Symbol); }
        }

        private Symbol _lineSymbol;
        private Symbol FeatureLineSymbol
        {
            get { return _lineSymbol ?? (_lineSymbol = AppResources.Dictionary["QueryResultLineSymbol"] as Symbol); }
        }

        private Symbol _fillSymbol;
        private Symbol FeatureFillSymbol
        {
            get { return _fillSymbol ?? (_fillSymbol = AppResources.Dictionary["QueryResultFillSymbol"] as Symbol); }
        }

        private int GetObjectId(Graphic graphic)
        {
            // The attribute is unboxed straight to int, so a value stored as another numeric type
            // throws InvalidCastException.
            return (int)graphic.Attributes[_selectionDataSource.ObjectIdField];
            
        }

        #endregion



    }
}
