/*
 * Supplies autocomplete suggestions by asking a locator service for matches to the typed text near
 * the current map view. Results are optionally narrowed by a caller-set filter and wrapped in
 * SuggestionItem objects, whose ToString yields the suggestion text. SuggestAsync returns null
 * when the service gives no usable result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Controls = ESRI.ArcGIS.AppCore.Controls;
using System.Threading.Tasks;
using System.Threading;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Common
{
    class LocatorSuggestionsProvider : Controls.ISuggestionsProvider
    {
        #region Fields
        private readonly LocatorService _locatorService;
        private readonly MapWidgetViewModel _mapWidget;
        #endregion Fields

        #region Constructors

        public LocatorSuggestionsProvider(LocatorService locatorService, MapWidgetViewModel mapWidget)
        {
            _locatorService = locatorService;
            _mapWidget = mapWidget;
        }

        #endregion Contructors

        #region Properties


        /// <summary>
        /// Optional predicate on each suggestion; when null, every suggestion is kept.
        /// </summary>
        public Func<Suggestion, bool> SuggestionFilter
        {
            get;
            set;
        }

        #endregion Properties


        public async Task<IEnumerable> SuggestAsync(string text, CancellationToken cancellationToken)
        {
            // The search is localized by the center of the map's current extent and the map's
            // width in meters, so results depend on where the map is panned and zoomed.
            LocatorTaskSuggestResult result = await _locatorService.SuggestAsync(text, _mapWidget.Map.Extent.GetCenter(),
                _mapWidget.Map.GetWidthInMeters(), cancellationToken);

            if (result != null && result.Result != null && result.Result.Suggestions != null)
            {
                // The sequence is lazy LINQ, so the filter runs, and items are created, only when
                // the caller enumerates it, using whatever SuggestionFilter holds then.
                return result.Result.Suggestions.Where(ShouldIncludeSuggestion).Select(s => new SuggestionItem(s));
            }


            return null;
        }

        private bool ShouldIncludeSuggestion(Suggestion suggestion)
        {
            return SuggestionFilter == null || SuggestionFilter(suggestion);
        }

    }

    class SuggestionItem : Observable
    {
        #region Constructors

        public SuggestionItem(Suggestion suggestion)
        {
            Suggestion = suggestion;
        }

        #endregion Constructors

        /// <summary>
        /// Returning the suggestion text means the item shows as that text wherever it is converted
        /// to a string.
        /// </summary>
        public override string ToString()
        {
            return Suggestion.Text;
        }

        #region Properties

        public Suggestion Suggestion { get; private set; }

        #endregion Properties
    }
}
