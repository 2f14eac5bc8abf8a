/*
 * Searches for places from typed text by pooling three sources into one result list: attribute
 * queries against configured map layers, parsing the text as coordinate notations, and the
 * portal's first geocode service. FindPlace runs these in that order into a fresh collection.
 * ProcessResults then drops a marker per result onto a feedback graphics layer, publishes Results,
 * and either zooms to a single hit or opens the results popup. Activate must run before any
 * search, because it creates the graphics layer and the sublayer cache and subscribes to map
 * widget changes; Deactivate undoes all three. Shared cancellation token sources let each new
 * geocode or layer query cancel the one still running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.FeatureService;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.Client.WebMap;
using ESRI.ArcGIS.AppCore.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Infrastructure.Webmap.Models;
using ESRI.ArcGIS.AppCore.Mapping;
using ESRI.ArcGIS.AppCore.Widgets.MapTools.Common;
using ESRI.ArcGIS.AppCore.Widgets.MapTools.PlaceFinder.Config;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Resources;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.PlaceFinder
{
    using Query = ESRI.ArcGIS.Client.Tasks.Query;
    /// <summary>
    /// Map tool view model. The derived visibility properties (ShowResultsVisible,
    /// ClearResultsVisible, NoResultsFound) store nothing; the setters of the values they read
    /// raise change notifications for them.
    /// </summary>
    internal class PlaceFinderViewModel : MapToolViewModel
    {
        private const int MaxSearchResults = 12;

        /// <summary>
        /// First geocode service configured on the portal, or null. When it is null, FindPlace
        /// skips geocoding entirely and no suggestions provider is created.
        /// </summary>
        private readonly GeocodeService _geocodeService;
        /// <summary>
        /// WGS84 reference. Coordinate notations are parsed into it, and address candidates are
        /// requested in it, which is why HasValidLocation can check degree ranges.
        /// </summary>
        private readonly SpatialReference _wgs84SpatialReference = new SpatialReference(WKIDs.Geographic);
        /// <summary>
        /// Set only when the geocode service supports suggest; otherwise it stays null and the
        /// search box gets no suggestions.
        /// </summary>
        private readonly ISuggestionsProvider _suggestionsProvider;
        /// <summary>
        /// Built even without a geocode service, with a null URL. FindAsync and
        /// FindAddressesUsingSingleInput both check Url before using it.
        /// </summary>
        private LocatorService _locatorService;
        /// <summary>
        /// Token source for the geocode request in flight. Each new request cancels the previous
        /// one before replacing it, and ClearResults cancels it while a search is running.
        /// </summary>
        private CancellationTokenSource _cts;
        private string _searchText;
        private bool _isSearching;
        private bool _placeFinderPopupVisible;
        private ObservableCollection<PlaceFinderResultViewModel> _results;
        /// <summary>
        /// Token source for the layer queries of the FindFeatures call in progress. It is non-null
        /// only while that call runs, so a newer search can cancel it.
        /// </summary>
        private CancellationTokenSource _queryCancelTokenSource;
        /// <summary>
        /// Caches initialized FeatureLayers built for map service sublayers, keyed by sublayer URL,
        /// so repeated searches skip initialization. Activate creates the dictionary and Deactivate
        /// clears it.
        /// </summary>
        private Dictionary<string, FeatureLayer> _cachedSubLayers;
        private SearchTool _searchTool;
        /// <summary>
        /// The single result popup graphic currently on the feedback layer, or null when none is
        /// shown.
        /// </summary>
        private Graphic _resultPopup;

        public PlaceFinderViewModel(MapWidgetViewModel mapWidget, PlaceFinderTool placeFinder)
            : base(mapWidget, placeFinder)
        {
            // FirstOrDefault yields null when the portal lists no geocode services, and every
            // later use checks for that.
            _geocodeService = Portal.GeocodeServices.FirstOrDefault();
            _locatorService = new LocatorService(_geocodeService != null ? _geocodeService.Url : null);
            if (_geocodeService != null && _geocodeService.SupportsSuggest)
            {
                // The provider shares the locator instance used by FindAsync, so suggestions and
                // searches go to the same service URL.
                _suggestionsProvider = new LocatorSuggestionsProvider(_locatorService, mapWidget);
            }

            // Reads the initial search configuration. Activate and the WebMap change handler read
            // it again later.
            SearchTool = FindSearchProperties();
        }

        private PlaceFinderTool PlaceFinder
        {
            get { return Tool as PlaceFinderTool; }
        }

        public SearchTool SearchTool
        {
            get { return _searchTool; }
            private set
            {
                // SetProperty returns true only when the value actually changed, so the three
                // dependent properties are re-notified only on a real change.
                if (SetProperty(ref _searchTool, value, "SearchTool"))
                {
                    NotifyPropertyChanged(() => SuggestionsProvider);
                    NotifyPropertyChanged(() => SearchLayers);
                    NotifyPropertyChanged(() => HintText);
                }
            }
        }

        /// <summary>
        /// Subscribed in Activate and removed in Deactivate. When the map widget reports its WebMap
        /// changed, the search configuration is read again, which in turn refreshes the search
        /// layers, hint text and suggestions provider.
        /// </summary>
        private void OnMapWidgetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyNameIs(() => MapWidget.WebMap))
            {
                SearchTool = FindSearchProperties();
            }
        }

        /// <summary>
        /// Returns null when there are no application or viewing properties. A null SearchTool
        /// means no layer search, no hint text, and geocoding stays enabled.
        /// </summary>
        private SearchTool FindSearchProperties()
        {
            var appProperties = MapWidget.ApplicationProperties;
            if (appProperties != null && appProperties.ViewingProperties != null)
            {
                return appProperties.ViewingProperties.SearchTool;
            }
            return null;
        }

        public SearchLayer[] SearchLayers
        {
            // Null, rather than an empty array, when there is no search configuration;
            // FindFeatures treats both the same way.
            get { return SearchTool != null ? SearchTool.Layers : null; }
        }

        public GraphicsLayer GraphicsLayer { get; private set; }
        
        public override void Activate()
        {
            SearchTool = FindSearchProperties();
            // A fresh cache per activation, so layers built during an earlier activation are not
            // reused.
            _cachedSubLayers = new Dictionary<string, FeatureLayer>();
            // This layer holds both the pushpin markers and the result popup graphic. Deactivate
            // removes it from the map.
            GraphicsLayer = MappingUtils.CreateFeedbackLayer(MapWidget.Map, null);
            MapWidget.PropertyChanged += OnMapWidgetPropertyChanged;
            
            base.Activate();
        }

        public override void Deactivate()
        {
            // Clearing the cache first drops the sublayer FeatureLayers built during this
            // activation.
            _cachedSubLayers.Clear();
            MapWidget.Map.Layers.Remove(GraphicsLayer);
            MapWidget.PropertyChanged -= OnMapWidgetPropertyChanged;
            base.Deactivate();
        }

        public override bool CanConfigure
        {
            get { return true; }
        }

        /// <summary>
        /// Returns true only when the dialog result is true; a null or false result returns false.
        /// </summary>
        public override bool Configure(ViewModel owner)
        {
            var viewModel = new PlaceFinderDialogViewModel(MapWidget, this.PlaceFinder);
            var result = DialogManager.ShowDialog(viewModel, owner);
            return result.HasValue && result.Value;
        }

        /// <summary>
        /// The current map's spatial reference. FindAsync asks for locations in it, and layer
        /// queries return geometry in it.
        /// </summary>
        public SpatialReference SpatialReference
        {
            get { return MapWidget.Map.SpatialReference; }
        }

        public SpatialReference Wgs84SpatialReference
        {
            get { return _wgs84SpatialReference; }
        }

        /// <summary>
        /// Null means no search has run yet or the results were cleared. An empty collection means
        /// a search found nothing, which is what NoResultsFound reports.
        /// </summary>
        public ObservableCollection<PlaceFinderResultViewModel> Results
        {
            get { return _results; }
            private set
            {
                if (SetProperty(ref _results, value, "Results"))
                {
                    NotifyPropertyChanged(() => NoResultsFound);
                    NotifyPropertyChanged(() => ShowResultsVisible);
                    NotifyPropertyChanged(() => ClearResultsVisible);
                    // Clearing the results also wipes every graphic on the feedback layer,
                    // pushpins and popup alike.
                    if (_results == null)
                    {
                        GraphicsLayer.ClearGraphics();
                    }
                }
            }
        }

        public bool PlaceFinderPopupVisible
        {
            get { return _placeFinderPopupVisible; }
            // ShowResultsVisible is re-notified on every set, even when the value did not change.
            set
            {
                SetProperty(ref _placeFinderPopupVisible, value, "PlaceFinderPopupVisible");
                NotifyPropertyChanged(() => ShowResultsVisible);
            }
        }

        public bool ShowResultsVisible
        {
            get
            {
                // For example, three results with the popup closed gives true, and the same three
                // with the popup open gives false, so the "show results" control hides while the
                // list is already visible.
                var isVisible = Results != null && Results.Count > 0;
                return isVisible && !PlaceFinderPopupVisible;
            }
        }

        public bool ClearResultsVisible
        {
            get
            {
                // Any of these is enough: a running search, at least one result, or non-empty
                // text. A search that found nothing but left text in the box still shows the clear
                // control.
                return IsSearching || (Results != null && Results.Count > 0) || !string.IsNullOrEmpty(SearchText);
            }
        }

        public bool NoResultsFound
        {
            get
            {
                // True only after a finished search produced zero results; a null Results gives
                // false.
                return Results != null && Results.Count == 0;
            }
        }

        public bool IsSearching
        {
            get { return _isSearching; }
            set
            {
                SetProperty(ref _isSearching, value, "IsSearching");
                // ClearResultsVisible depends on IsSearching, so it is re-notified on every set.
                NotifyPropertyChanged(() => ClearResultsVisible);
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                SetProperty(ref _searchText, value, "SearchText");
                // ClearResultsVisible depends on SearchText, so it is re-notified on every set.
                NotifyPropertyChanged(() => ClearResultsVisible);
            }
        }

        public string HintText
        {
            get
            {
                return SearchTool != null ? SearchTool.HintText : null;
            }
        }

        /// <summary>
        /// Occurs when a suggestion is selected from the search box.
        /// </summary>
        /// <param name="suggestionItem">The <see cref="SuggestionItem"/> that was selected.</param>
        public void SuggestionSelected(SuggestionItem suggestionItem)
        {
            // The suggestion's text becomes the search text, and the suggestion itself is passed
            // along so FindAsync can forward its magic key and decide how many locations to keep.
            FindPlace(suggestionItem.Suggestion.Text, suggestionItem.Suggestion);
        }

        public ISuggestionsProvider SuggestionsProvider
        {
            // Null when the search configuration disables the place finder or the service lacks
            // suggest, which turns off suggestions in the search box.
            get { return SearchTool != null && SearchTool.DisablePlaceFinder ? null : _suggestionsProvider; }
        }

        public Task FindPlace()
        {
            // Searches with the current text box contents and no suggestion.
            return FindPlace(SearchText, null);
        }

        public Task FindPlace(string searchText)
        {
            return FindPlace(searchText, null);
        }

        /// <summary>
        /// Does nothing for null, empty or whitespace-only text. Each source appends to the same
        /// collection in turn: layer features first, then coordinate notations, then geocoder hits.
        /// The list therefore keeps that order. ProcessResults is async void and is not awaited
        /// here, so IsSearching turns false when it reaches its first pending await, possibly
        /// before Results is assigned.
        /// </summary>
        public async Task FindPlace(string searchText, Suggestion suggestion)
        {
            if (!String.IsNullOrEmpty(searchText))
            {
                // Trimming makes "   " empty, so the second check ends the search without touching
                // any state.
                searchText = searchText.Trim();
                if (!String.IsNullOrEmpty(searchText))
                {                                    
                    PlaceFinderPopupVisible = false;
                    // Nulling Results first clears the old graphics and hides the no-results state
                    // while the new search runs.
                    Results = null;
                    IsSearching = true;
                    var results = new ObservableCollection<PlaceFinderResultViewModel>();

                    await FindFeatures(searchText, results);

                    FindCoordinateNotations(searchText, results);

                    // Geocoding runs only with a service present and when the place finder is not
                    // disabled; a null SearchTool does not disable it. Services with suggest use
                    // the find operation, and all others use single-line address candidates.
                    if(_geocodeService != null && (SearchTool == null || !SearchTool.DisablePlaceFinder))
                    {
                        if (_geocodeService.SupportsSuggest)
                        {
                            await FindAsync(searchText, suggestion, results);
                        }
                        else
                        {
                            await FindAddressesUsingSingleInput(searchText, results);
                        }
                    }

                    ProcessResults(results);
                    IsSearching = false;
                }
            }
        }

        /// <summary>
        /// Cancels any earlier geocode request, then asks the locator for locations near the map
        /// centre, scoped by the map's width in meters. Results come back in the map's spatial
        /// reference, with no practical cap on their count.
        /// </summary>
        private async Task FindAsync(string searchText, Suggestion suggestion, ObservableCollection<PlaceFinderResultViewModel> results)
        {
            if (!String.IsNullOrEmpty(_locatorService.Url))
            {
                if (_cts != null)
                {
                    _cts.Cancel();
                }
                _cts = new CancellationTokenSource();
                // Plain text searches pass a null magic key; a chosen suggestion passes its own.
                string magicKey = suggestion != null ? suggestion.MagicKey : null;

                var findResult = await _locatorService.FindAsync(searchText, magicKey, MapWidget.Map.Extent.GetCenter(), MapWidget.Map.GetWidthInMeters(),
                                                                 Int32.MaxValue, LocatorService.GeocodeOutputFields, SpatialReference, _cts.Token);

                IEnumerable<Location> locations = Enumerable.Empty<Location>();
                if (findResult != null && findResult.Locations != null)
                {
                    // With no suggestion, or a suggestion that stands for a collection, every
                    // location is kept. A single-place suggestion keeps only the first location,
                    // so one suggestion yields one result.
                    locations = (suggestion == null || suggestion.IsCollection) ? findResult.Locations : findResult.Locations.Take(1);
                }
                // A null find result or a null location list leaves locations empty, so nothing is
                // added.
                var resultsQuery = locations.Select(l => PlaceFinderResultViewModel.FromLocation(this, l));
                foreach (var result in OrderResults(resultsQuery))
                {
                    results.Add(result);
                }
            }
        }

        private IEnumerable<PlaceFinderLocationResultViewModel> OrderResults(IEnumerable<PlaceFinderLocationResultViewModel> results)
        {
            // Highest score first; ties go by ascending rank, with a null rank sorted last as
            // Double.MaxValue. For example, (score 100, rank 2), (100, null) and (90, 1) come out
            // in exactly that order.
            var orderedResults = results.OrderByDescending(r => r.Score).ThenBy(r => r.Rank == null ? Double.MaxValue : r.Rank);
            return orderedResults;
        }

        /// <summary>
        /// Fallback for services without suggest. It cancels the previous request the same way
        /// FindAsync does, then asks for candidates in WGS84 near the map centre.
        /// </summary>
        private async Task FindAddressesUsingSingleInput(string searchText, ObservableCollection<PlaceFinderResultViewModel> results)
        {
            if (!String.IsNullOrEmpty(_locatorService.Url))
            {
                if (_cts != null)
                {
                    _cts.Cancel();
                }
                _cts = new CancellationTokenSource();
                var candidates = await _locatorService.FindAddressCandidates(searchText, MapWidget.Map.Extent.GetCenter(), MapWidget.Map.GetWidthInMeters(),
                                                                             LocatorService.GeocodeOutputFields, _wgs84SpatialReference, _cts.Token);

                if (candidates != null)
                {
                    // Candidates outside degree ranges, or typed as latlong, are dropped before
                    // being converted and sorted.
                    var resultsQuery = candidates.Where(IsValidCandidate).Select(r => PlaceFinderResultViewModel.FromAddressCandidate(this, r));

                    foreach (var result in OrderResults(resultsQuery))
                    {
                        results.Add(result);
                    }
                }
            }
        }

        private bool IsValidCandidate(AddressCandidate candidate)
        {
            // Both checks must pass for a candidate to be kept.
            return HasValidLocation(candidate) && IsNotLatLong(candidate);
        }

        private static bool HasValidLocation(AddressCandidate candidate)
        {
            // Bounds are inclusive, so X = 180 passes and X = 200 fails. The check only makes
            // sense because candidates were requested in WGS84.
            return candidate.Location.X >= -180 && candidate.Location.X <= 180 && candidate.Location.Y >= -90 && candidate.Location.Y <= 90;
        }

        private bool IsNotLatLong(AddressCandidate candidate)
        {
            // Drops candidates whose address-type attribute equals "latlong" in any letter case;
            // coordinate input is matched separately by FindCoordinateNotations.
            return String.Compare(GetAddressDescription(candidate), "latlong", StringComparison.InvariantCultureIgnoreCase) != 0;
        }

        /// <summary>
        /// Returns the address-type attribute as text, or an empty string when the candidate has no
        /// such attribute.
        /// </summary>
        public string GetAddressDescription(AddressCandidate address)
        {
            object attributeValue;
            if (address.Attributes.TryGetValue(LocatorService.AddressTypeField, out attributeValue))
            {
                return attributeValue.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Queries run one after another in SearchLayers order, and their results are appended in
        /// that order. A search layer whose ID matches no leaf layer in the map is skipped
        /// silently.
        /// </summary>
        private async Task FindFeatures(string searchText, ICollection<PlaceFinderResultViewModel> results)
        {
            // Finds the SearchTool chosen layers and its fields

            if (SearchLayers != null && SearchLayers.Length > 0)
            {
                // Cancels the layer queries of an earlier search still in progress.
                if (_queryCancelTokenSource != null)
                {
                    _queryCancelTokenSource.Cancel();
                }

                var queryCancelTokenSource = new CancellationTokenSource();
                try
                {
                    // The field now points at this run's source so a newer search can cancel it;
                    // the using block disposes the source when the loop ends or throws.
                    using (_queryCancelTokenSource = queryCancelTokenSource)
                    {
                        foreach (var searchLayer in SearchLayers)
                        {
                            foreach (var layer in GroupLayerBase.EnumerateLeaves(MapWidget.Layers))
                            {
                                // Layer IDs are compared case-insensitively.
                                if (String.Compare(layer.ID, searchLayer.Id, true) == 0)
                                {
                                    var featureLayer = layer as FeatureLayer;
                                    if (featureLayer == null)
                                    {
                                        // Layers that are not feature layers are searched through
                                        // their map service sublayers.
                                        await ExecuteMapServiceLayerQuery(searchText, layer, searchLayer, queryCancelTokenSource.Token, results);
                                    }
                                    else
                                    {
                                        await ExecuteQuery(searchText, searchLayer.Field, featureLayer, queryCancelTokenSource.Token, results);
                                    }
                                    // Only the first leaf layer with a matching ID is searched for
                                    // each search layer.
                                    break;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Resets the field only if it still holds this run's source; a newer search
                    // that replaced it keeps its own.
                    if (_queryCancelTokenSource == queryCancelTokenSource)
                    {
                        _queryCancelTokenSource = null;
                    }
                }
            }
        }

        /// <summary>
        /// Searches the sublayers of a dynamic or tiled map service layer by wrapping each one as a
        /// FeatureLayer, built once and then reused from the cache.
        /// </summary>
        private async Task ExecuteMapServiceLayerQuery(string searchText, Layer layer, SearchLayer searchLayer, CancellationToken token, ICollection<PlaceFinderResultViewModel> results)
        {
            var asMapServiceLayer = layer as ArcGISDynamicMapServiceLayer;
            var asTiledMapServiceLayer = layer as ArcGISTiledMapServiceLayer;

            // Stops when the layer is neither a dynamic nor a tiled map service layer, or has no
            // sublayer information.
            if ((asMapServiceLayer == null && asTiledMapServiceLayer == null) ||            // not a map service layer
                (asMapServiceLayer != null ? asMapServiceLayer.Layers : asTiledMapServiceLayer.Layers) == null)    // no sub-layers
            {
                return;
            }

            // obtain a WebMapLayer version of a parent as websubmaplayer has some properties that may override
            // ones defined in the mapservicelayer
            var webmapLayer = MapWidget.WebMap.FindLayer(layer.ID);

            // Stops when the web map has no layer with this ID, since the sublayer URLs are
            // derived from it.
            if (webmapLayer == null)
            {
                return;
            }

            // A search layer with a SublayerId searches that one sublayer; without one, every
            // sublayer is searched.
            foreach (var sublayerInfo in (asMapServiceLayer != null ? asMapServiceLayer.Layers : asTiledMapServiceLayer.Layers))
            {
                // if a restriction on the sublayer id exists - skip a layer id that does not match
                if (searchLayer.SublayerId != null && sublayerInfo.ID != searchLayer.SublayerId.Value)
                {
                    continue;
                }

                var sublayer = webmapLayer.GetSublayer(sublayerInfo.ID);

                // try to get URL from the WebMap properties
                string subLayerUrl;
                // A URL stored in the web map sublayer wins. Otherwise sublayer 3 of a service at
                // <service url> becomes <service url>/3.
                if (sublayer != null && !string.IsNullOrEmpty(sublayer.LayerUrl))
                {
                    subLayerUrl = sublayer.LayerUrl;
                }
                else
                {
                    // in the absence of every else, construct the URL from the known bits
                    subLayerUrl = string.Concat(webmapLayer.Url, "/", sublayerInfo.ID);
                }

                FeatureLayer featureLayer = null;
                // A cache hit reuses the layer initialized during an earlier search of this
                // activation.
                if (_cachedSubLayers.ContainsKey(subLayerUrl))
                {
                    featureLayer = _cachedSubLayers[subLayerUrl];
                }
                else
                {
                    featureLayer = new FeatureLayer
                        {
                            Url = subLayerUrl,
                            DisplayName = sublayerInfo.Name
                        };

                    // Initialization completes before the layer is cached and queried;
                    // GetWhereClause and ExecuteQuery look up fields on it through FindField.
                    await featureLayer.InitializeLayer(false);
                    _cachedSubLayers.Add(subLayerUrl, featureLayer);
                }

                await ExecuteQuery(searchText, searchLayer.Field, featureLayer, token, results);
            }
        }

        /// <summary>
        /// No request is sent when GetWhereClause returns null or empty, which happens for unknown
        /// fields, values that fail validation, and text matching no coded value.
        /// </summary>
        private async Task ExecuteQuery(string searchText, SearchField searchField, FeatureLayer featureLayer, CancellationToken token, ICollection<PlaceFinderResultViewModel> results)
        {
            var query = new Query
                            {
                                ReturnGeometry = true,
                                Where = GetWhereClause(featureLayer, searchField, searchText),
                                OutSpatialReference = MapWidget.Map.SpatialReference
                            };
            if (!String.IsNullOrEmpty(query.Where))
            {
                // Only the searched field is returned, since its value becomes the result's
                // display text.
                query.OutFields.Add(searchField.Name);
                // Passing the map's resolution as the maximum allowable offset lets the service
                // simplify returned geometry to the current pixel size.
                query.MaxAllowableOffset = MapWidget.Map.Resolution;

                var queryTask = new QueryTask(featureLayer.Url + "/query");
                var queryResult = await queryTask.ExecuteTaskAsync(query, token);

                if (queryResult.FeatureSet != null && queryResult.FeatureSet.Features != null)
                {
                    // The field exists here, because a missing field would have made the where
                    // clause null.
                    var serviceField = featureLayer.FindField(searchField.Name);
                    var codedValueDomain = serviceField.Domain as CodedValueDomain;
                    foreach (var feature in queryResult.FeatureSet.Features)
                    {
                        string value;
                        // For coded value domains the result shows the domain's description for
                        // the stored code instead of the raw code.
                        if (codedValueDomain != null && codedValueDomain.CodedValues.ContainsKey(feature.Attributes[searchField.Name]))
                        {
                            value = codedValueDomain.CodedValues[feature.Attributes[searchField.Name]];
                        }
                        else
                        {
                            value = feature.Attributes[searchField.Name].ToString();
                        }
                        results.Add(PlaceFinderResultViewModel.FromGraphic(this, value, featureLayer.DisplayName, feature));
                    }
                }
            }
        }

        /// <summary>
        /// Text fields are compared as UPPER(field) against upper-cased search text, which makes
        /// matching case-insensitive. For example, a non-exact search of "main" on a text field
        /// NAME gives "UPPER(NAME) LIKE '%MAIN%'"; an exact search of "500" on a numeric field POP
        /// gives "POP =500 ". Single quotes are doubled, so O'Neil becomes 'O''NEIL'.
        /// </summary>
        private string GetWhereClause(FeatureLayer featureLayer, SearchField searchField, string searchText)
        {
            var builder = new StringBuilder();
            if (searchField.DataType == FieldType.Text)
            {
                builder.AppendFormat("UPPER({0})", searchField.Name);
            }
            else
            {
                builder.Append(searchField.Name);
            }
            var serviceField = featureLayer.FindField(searchField.Name);
            if (serviceField == null)
            {
                // Returns null when the service does not define the configured field, and the
                // query is then skipped.
                return null;
            }

            // Coded value fields are matched against their descriptions, and the query filters on
            // the codes. An exact match needs the whole description to equal the text; otherwise
            // any description containing it counts.
            if (serviceField.Domain is CodedValueDomain)
            {
                var text = searchText.ToUpper();
                var values = new List<object>();
                // A coded value has been chosen...
                foreach (var pair in (serviceField.Domain as CodedValueDomain).CodedValues)
                {
                    var value = pair.Value;
                    if (searchField.UseExactMatch)
                    {
                        if (value.ToUpper().Equals(text))
                        {
                            values.Add(pair.Key);
                        }
                    }
                    else
                    {
                        if (value.ToUpper().Contains(text))
                        {
                            values.Add(pair.Key);
                        }
                    }
                }
                if (values.Count == 0)
                {
                    // Returns null when no description matches, so no query is sent.
                    return null;
                }
                string existing = builder.ToString();
                // Each further match repeats the field expression joined with OR; with a text
                // numeric field CODE and keys 1 and 4 the result is "CODE =1 OR CODE =4 "; text keys
                // are quoted and upper-cased.
                for (int i = 0, count = values.Count; i < count; i++)
                {
                    if (i > 0)
                    {
                        builder.AppendFormat(" OR {0}", existing);
                    }
                    if (searchField.DataType == FieldType.Text)
                    {
                        builder.AppendFormat(" ='{0}' ", values[i].ToString().ToUpper().Replace("'", "''"));
                    }
                    else
                    {
                        builder.AppendFormat(" ={0} ", values[i]);
                    }
                }
                return builder.ToString();
            }

            // Values are checked against the field's type before being placed into SQL, because
            // the exact numeric form inserts the text unquoted.
            if (!ValidValueForFieldType(serviceField, searchText))
            {
                return null;
            }

            if (searchField.UseExactMatch)
            {
                if (searchField.DataType == FieldType.Text)
                {
                    builder.AppendFormat(" ='{0}'", searchText.ToUpper().Replace("'", "''"));
                }
                else
                {
                    builder.AppendFormat(" ={0} ", searchText);
                }
            }
            else
            {
                // Non-exact searches use a substring LIKE with the upper-cased text for any field
                // type.
                builder.AppendFormat(" LIKE '%{0}%'", searchText.ToUpper().Replace("'", "''"));
            }

            return builder.ToString();
        }
        
        /// <summary>
        /// Strings must fit the field length. Integers, small integers and doubles must parse and
        /// lie within any range domain. Date fields always fail, so they are never queried, while
        /// other types pass unchecked. For example, "40000" fails short.TryParse on a small integer
        /// field, and "12" fails an integer field with range 1 to 10.
        /// </summary>
        private bool ValidValueForFieldType(Field field, string value)
        {
            switch (field.Type)
            {
                case Field.FieldType.String:
                    // A field length of zero or less means no length limit is applied.
                    if (field.Length > 0 && !string.IsNullOrEmpty(value) && value.Length > field.Length)
                    {
                        return false;
                    }
                    break;
                case Field.FieldType.Integer:
                    int intEnteredValue = 0;
                    if (!string.IsNullOrEmpty(value) && !int.TryParse(value, out intEnteredValue))
                    {
                        return false;
                    }

                    if (field.Domain != null && field.Domain.IsRangeDomain())
                    {
                        if (intEnteredValue < field.Domain.GetRangeMinimum() || intEnteredValue > field.Domain.GetRangeMaximum())
                        {
                            // value too small or too large for a given range domain
                            return false;
                        }
                    }
                    break;
                case Field.FieldType.SmallInteger:
                    short shortEnteredValue = 0;
                    if (!string.IsNullOrEmpty(value) && !short.TryParse(value, out shortEnteredValue))
                    {
                        return false;
                    }

                    if (field.Domain != null && field.Domain.IsRangeDomain())
                    {
                        if (shortEnteredValue < field.Domain.GetRangeMinimum() || shortEnteredValue > field.Domain.GetRangeMaximum())
                        {
                            // value too small or too large for a given range domain
                            return false;
                        }
                    }
                    break;
                case Field.FieldType.Double:
                    double doubleEnteredValue = 0;
                    if (!string.IsNullOrEmpty(value) && !double.TryParse(value, out doubleEnteredValue))
                    {
                        return false;
                    }
                    
                    if (field.Domain != null && field.Domain.IsRangeDomain())
                    {
                        if (doubleEnteredValue < field.Domain.GetRangeMinimum() || doubleEnteredValue > field.Domain.GetRangeMaximum())
                        {
                            // value too small or too large for a given range domain
                            return false;
                        }
                    }
                    break;
                case Field.FieldType.Date:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Tries each configured notation in configured order. One text can match several
        /// notations, and each match adds its own result.
        /// </summary>
        private void FindCoordinateNotations(string searchText, ICollection<PlaceFinderResultViewModel> results)
        {
            foreach (var notation in this.PlaceFinder.CoordinateNotations)
            {
                switch (notation)
                {
                    case CoordinateNotationType.LatLong:
                        FindLatLong(searchText, results);
                        break;
                    case CoordinateNotationType.GARS:
                        FindGars(searchText, results);
                        break;
                    case CoordinateNotationType.GEOREF:
                        FindGeoRef(searchText, results);
                        break;
                    case CoordinateNotationType.UTM:
                        FindUtm(searchText, results);
                        break;
                    case CoordinateNotationType.USNG:
                        FindUsng(searchText, results);
                        break;
                    case CoordinateNotationType.MGRS:
                        FindMgrs(searchText, results);
                        break;
                }
            }
        }

        /// <summary>
        /// Parses the text as GEOREF into a WGS84 point and adds a result showing the point
        /// reformatted in that notation; unparsable text adds nothing.
        /// </summary>
        private void FindGeoRef(string searchText, ICollection<PlaceFinderResultViewModel> results)
        {
            // Convert search text to map point using current spatial reference
            var mapPoint = CoordinateConversion.GeorefToMapPoint(searchText, _wgs84SpatialReference);
            if (mapPoint == null)
            {
                return;
            }

            // Create Georef string using the current settings:
            var formattedText = CoordinateConversion.MapPointToGeoref(mapPoint, 5, true);
            var coordinateNotation = StringResources.WorldGeographicReferenceSystem;

            // Add the info with the string so it can show on the info popup window
            var resultsItem = PlaceFinderResultViewModel.FromPoint(this, mapPoint, formattedText, coordinateNotation);
            results.Add(resultsItem);
        }

        /// <summary>
        /// Parses the text as GARS, taking the cell centre as the point, and adds a result showing
        /// it reformatted in GARS; unparsable text adds nothing.
        /// </summary>
        private void FindGars(string searchText, ICollection<PlaceFinderResultViewModel> results)
        {
            // Convert search text to map point using current spatial reference
            var mapPoint = CoordinateConversion.GarsToMapPoint(searchText, _wgs84SpatialReference, GarsConversionMode.Center);
            if (mapPoint == null)
            {
                return;
            }
            
            // Create gars string using the current settings:
            var formattedText = CoordinateConversion.MapPointToGars(mapPoint);
            var coordinateNotation = StringResources.GlobalAreaReferenceSystem;

            // Add the info with the string so it can show on the info popup window
            var resultsItem = PlaceFinderResultViewModel.FromPoint(this, mapPoint, formattedText, coordinateNotation);
            results.Add(resultsItem);
        }

        /// <summary>
        /// Same pattern as the other notations: parse into WGS84, reformat for display, and add one
        /// result, or add nothing when parsing fails.
        /// </summary>
        private void FindLatLong(string searchText, ICollection<PlaceFinderResultViewModel> results)
        {
            // Convert search text to all formats
            var mapPoint = CoordinateConversion.DecimalDegreesToMapPoint(searchText, _wgs84SpatialReference);
            if(mapPoint == null)
            {
                return;
            }
            
            // Create Lat Long string using the current settings:
            var formattedText = CoordinateConversion.MapPointToDecimalDegrees(mapPoint, 4);
            var coordinateNotation = StringResources.LatLong;

            // Add the info with the string so it can show on the info popup window
            var resultsItem = PlaceFinderResultViewModel.FromPoint(this, mapPoint, formattedText, coordinateNotation);
            results.Add(resultsItem);
        }

        /// <summary>
        /// When the text alone does not parse as MGRS, it is retried with successively shorter
        /// prefixes of the map centre's MGRS string placed in front of it, so a partial reference
        /// resolves relative to the current view. If the centre formats to 10 characters, prefixes
        /// of 8, 6 and 5 characters are tried. The first success stops the search, so at most one
        /// result is added.
        /// </summary>
        private void FindMgrs(string searchText, ICollection<PlaceFinderResultViewModel> results)
        {
            // Convert search text to all formats
            // If search text was resolved, quit.
            if (FindMgrsCandidate(searchText, results))
            {
                return;
            }

            // Other resolution types were not resolved, us the current view to create a context:
            var mapCenter = MapWidget.Map.Extent.GetCenter();

            // Convert map center to all formats
            var expanded = CoordinateConversion.MapPointToMgrs(mapCenter, MgrsConversionMode.Automatic, 1, false, false);

            // Get rid of digits so the string is the same as resolutions less than 100
            expanded = expanded.Substring(0, expanded.Length - 2);

            // If search text was resolved at less than 100m, quit.
            string expandedSearchText = expanded + searchText;
            if (FindMgrsCandidate(expandedSearchText, results))
            {
                return;
            }

            // Get rid of digits so the string is the same as resolutions less than 1M
            expanded = expanded.Substring(0, expanded.Length - 2);

            // If search text was resolved at less than 1000m, quit.
            expandedSearchText = expanded + searchText;
            if (FindMgrsCandidate(expandedSearchText, results))
            {
                return;
            }

            // Get rid of digits so the string is the same as resolutions less than 1M
            expanded = expanded.Substring(0, expanded.Length - 1);

            // If expanded is empty, no resolution was found, so stop.
            if(string.IsNullOrEmpty(expanded))
            {
                return;
            }

            // Take the expanded string and add the search text making it the higher resolution
            expandedSearchText = expanded + searchText;

            // If search text was resolved at greater than 10km, quit.
            FindMgrsCandidate(expandedSearchText, results);
        }

        /// <summary>
        /// Adds a result and returns true only when the text parses as MGRS; otherwise it adds
        /// nothing and returns false.
        /// </summary>
        private bool FindMgrsCandidate(string searchText, ICollection<PlaceFinderResultViewModel> results)
        {
            var mapPoint = CoordinateConversion.MgrsToMapPoint(searchText, _wgs84SpatialReference, MgrsConversionMode.Automatic);
            if (mapPoint == null)
            {
                return false;
            }
            
            var formattedText = CoordinateConversion.MapPointToMgrs(mapPoint, MgrsConversionMode.Automatic, 5, true, true);
            var coordinateNotation = StringResources.MilitaryGridReferenceSystem;
            var resultsItem = PlaceFinderResultViewModel.FromPoint(this, mapPoint, formattedText, coordinateNotation);
            results.Add(resultsItem);
            return true;
        }

        /// <summary>
        /// Follows the same prefix fallback as FindMgrs, using the map centre's USNG string; the
        /// first success stops the search, so at most one result is added.
        /// </summary>
        private void FindUsng(string searchText, ICollection<PlaceFinderResultViewModel> results)
        {
            // Convert search text to all formats
            // If search text was resolved, quit.
            if (FindUsngCandidate(searchText, results))
            {
                return;
            }

            // Other resolution types were not resolved, us the current view to create a context:
            var mapCenter = MapWidget.Map.Extent.GetCenter();

            // Convert map center to all formats
            var expanded = CoordinateConversion.MapPointToUsng(mapCenter, 1, false, false);

            // Get rid of digits so the string is the same as resolutions less than 100
            expanded = expanded.Substring(0, expanded.Length - 2);

            // If search text was resolved at less than 100m, quit.
            string expandedSearchText = expanded + searchText;
            if (FindUsngCandidate(expandedSearchText, results))
            {
                return;
            }

            // Get rid of digits so the string is the same as resolutions less than 1M
            expanded = expanded.Substring(0, expanded.Length - 2);

            // If search text was resolved at less than 1000m, quit.
            expandedSearchText = expanded + searchText;
            if (FindUsngCandidate(expandedSearchText, results))
            {
                return;
            }

            // Get rid of digits so the string is the same as resolutions less than 1M
            expanded = expanded.Substring(0, expanded.Length - 1);

            // If expanded is empty, no resolution was found, so stop.
            if (string.IsNullOrEmpty(expanded))
            {
                return;
            }

            // Take the expanded string and add the search text making it the higher resolution
            expandedSearchText = expanded + searchText;

            // If search text was resolved at greater than 10km, quit.
            FindUsngCandidate(expandedSearchText, results);
        }

        /// <summary>
        /// Adds a result and returns true only when the text parses as USNG; otherwise it adds
        /// nothing and returns false.
        /// </summary>
        private bool FindUsngCandidate(string searchText, ICollection<PlaceFinderResultViewModel> results)
        {
            var mapPoint = CoordinateConversion.UsngToMapPoint(searchText, _wgs84SpatialReference);
            if (mapPoint == null)
            {
                return false;
            }
            
            var formattedText = CoordinateConversion.MapPointToUsng(mapPoint, 5, true, true);
            var coordinateNotation = StringResources.UnitedStatesNationalGrid;
            var resultsItem = PlaceFinderResultViewModel.FromPoint(this, mapPoint, formattedText, coordinateNotation);
            results.Add(resultsItem);
            return true;
        }

        /// <summary>
        /// Parses and reformats UTM with the default conversion mode, adding one result when
        /// parsing succeeds.
        /// </summary>
        private void FindUtm(string searchText, ICollection<PlaceFinderResultViewModel> results)
        {
            // Convert search text to all formats
            var mapPoint = CoordinateConversion.UtmToMapPoint(searchText, _wgs84SpatialReference, default(UtmConversionMode));
            if (mapPoint == null)
            {
                return;
            }
            
            // Create UTM string using the current settings:
            var formattedText = CoordinateConversion.MapPointToUtm(mapPoint, default(UtmConversionMode), true);
            var coordinateNotation = StringResources.UniversalTransverseMercator;

            // Add the info with the string so it can show on the info popup window
            var resultsItem = PlaceFinderResultViewModel.FromPoint(this, mapPoint, formattedText, coordinateNotation);
            results.Add(resultsItem);
        }

        /// <summary>
        /// Async void, so callers cannot await it. It clears the feedback layer, then builds one
        /// marker per result and awaits each result's centre in turn before adding it. Only after
        /// every marker is added does it publish Results and pick the view.
        /// </summary>
        private async void ProcessResults(ObservableCollection<PlaceFinderResultViewModel> results)
        {
            GraphicsLayer.Graphics.Clear();
            foreach (var result in results)
            {
                // The marker symbol comes from the shared application resources under this key.
                var symbol = AppResources.Dictionary["PlaceFinderSymbol"] as Symbol;
                var searchMarkerGraphic = new Graphic
                    {
                        Symbol = symbol
                    };
                // The result is stored on the graphic under this key so the click handler can find
                // it.
                searchMarkerGraphic.Attributes.Add("PlaceFinderResult", result);
                searchMarkerGraphic.MouseLeftButtonDown += Graphic_MouseLeftButtonDown;

                searchMarkerGraphic.Geometry = await result.GetCenter();

                // Each result keeps a reference to its own marker graphic.
                result.PushpinGraphic = searchMarkerGraphic;
                GraphicsLayer.Graphics.Add(searchMarkerGraphic);
            }

            Results = results;

            // Zero results leave the popup open, where NoResultsFound shows the empty state;
            // exactly one hides it and zooms straight to that result; three results keep it open
            // for the user to choose.
            PlaceFinderPopupVisible = Results.Count != 1;
            if (Results.Count == 1)
            {
                ZoomTo(Results[0]);
            }
        }

        /// <summary>
        /// Clicking a marker shows that result's popup without zooming.
        /// </summary>
        private void Graphic_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var graphic = sender as Graphic;
            var resultViewModel = graphic.Attributes["PlaceFinderResult"] as PlaceFinderResultViewModel;
            ShowResultPopup(resultViewModel);
        }

        public void ShowResults()
        {
            PlaceFinderPopupVisible = true;
        }

        /// <summary>
        /// Only the geocode request is cancelled here; layer queries keep their own token. Nulling
        /// Results clears all graphics, and SearchText becomes an empty string, not null.
        /// </summary>
        public void ClearResults()
        {
            if (IsSearching)
            {
                if (_cts != null)
                {
                    _cts.Cancel();
                }
                _cts = null;
                IsSearching = false;
            }
            PlaceFinderPopupVisible = false;
            Results = null;
            SearchText = "";
        }

        public void ClosePopup()
        {
            PlaceFinderPopupVisible = false;
        }

        /// <summary>
        /// Async void. It awaits the result's extent, zooms to it, then shows the result popup; a
        /// null result does nothing.
        /// </summary>
        public async void ZoomTo(PlaceFinderResultViewModel result)
        {
            if (result != null)
            {
                var extent = await result.GetExtent();
                MapWidget.ZoomTo(extent);
                ShowResultPopup(result);
            }
        }

        /// <summary>
        /// Zooms to the union of every result's extent; for two results the map frames the envelope
        /// covering both. The Any check guarantees Aggregate has at least one envelope.
        /// </summary>
        public async void ZoomToResults()
        {
            if (Results != null && Results.Any())
            {
                var envelops = await Task.WhenAll(Results.Select(r => r.GetExtent()));
                Envelope extent = envelops.Aggregate((acc, env) => env.Union(acc));
                MapWidget.ZoomTo(extent);
            }
        }

        /// <summary>
        /// Keeps a single popup on the map: the previous one is removed before the centre is
        /// awaited, then a new popup graphic is added at the result's centre, carrying the result
        /// under the same attribute key as the markers.
        /// </summary>
        private async void ShowResultPopup(PlaceFinderResultViewModel result)
        {
            if (result != null)
            {
                this.HideResultPopup();

                // Create the point for popup and the text that goes with it
                MapPoint originalPoint = await result.GetCenter();

                Symbol symbol = AppResources.Dictionary["PlaceFinderResultPopupSymbol"] as Symbol;

                _resultPopup = new Graphic()
                    {
                        Geometry = originalPoint,
                        Symbol = symbol
                    };
                _resultPopup.Attributes.Add("PlaceFinderResult", result);

                // Add the info with the string so it can show on the info popup window
                GraphicsLayer.Graphics.Add(_resultPopup);
            }
        }

        /// <summary>
        /// Does nothing when no popup is shown; otherwise it removes the popup graphic and clears
        /// the field so the next ShowResultPopup starts fresh.
        /// </summary>
        internal void HideResultPopup()
        {
            if (_resultPopup != null)
            {
                GraphicsLayer.Graphics.Remove(_resultPopup);
                _resultPopup = null;
            }
        }
        
    }
}
