/*
 * Tests the selection rules of the layer filter tool's query list. Choosing configured queries
 * joins their where clauses with OR and unselects the all-features entry. Choosing all-features
 * clears the others and the where clause. Clearing the last chosen query falls back to
 * all-features, and all-features cannot be unselected by itself. Each test builds a fresh
 * collection through LayerFilter, so no selection state carries from one test to the next.
 */
using ESRI.ArcGIS.AppCore.Widgets.MapTools.LayerFiltering;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using Xunit;

namespace Dashboard.Tests
{
    public class WidgetRulesTests
    {
        // The layer filter tool's set-up: the configured queries, the all-features entry first and selected.
        private static QueryCollectionViewModel LayerFilter(out QueryViewModel allFeatures, out QueryViewModel large, out QueryViewModel kind)
        {
            large = new QueryViewModel(new Query { Name = "Large", WhereClause = "POP > 1000 OR AREA > 5" });
            kind = new QueryViewModel(new Query { Name = "Kind", WhereClause = "TYPE = 'A'" });
            var collection = new QueryCollectionViewModel(null, large, kind);
            allFeatures = new QueryViewModel();
            // The all-features entry wraps no query and is put at index 0 after the collection is
            // built, so the collection meets it only through its Queries list.
            collection.Queries.Insert(0, allFeatures);
            allFeatures.IsSelected = true;
            return collection;
        }

        [Fact]
        public void LayerFilterJoinsTheChosenQueriesWithOrAndDropsAllFeatures()
        {
            var filter = LayerFilter(out var allFeatures, out var large, out var kind);

            large.IsSelected = true;
            kind.IsSelected = true;

            // Each clause is wrapped in parentheses before joining, so the OR inside Large stays
            // grouped rather than mixing with the OR between queries.
            Assert.Equal("(POP > 1000 OR AREA > 5) OR (TYPE = 'A')", filter.WhereClause);
            Assert.False(allFeatures.IsSelected);
        }

        [Fact]
        public void LayerFilterAllFeaturesClearsTheOtherQueries()
        {
            var filter = LayerFilter(out var allFeatures, out var large, out var kind);
            large.IsSelected = true;

            allFeatures.IsSelected = true;

            Assert.Null(filter.WhereClause);
            Assert.False(large.IsSelected);
        }

        [Fact]
        public void LayerFilterFallsBackToAllFeaturesWhenTheLastQueryIsCleared()
        {
            var filter = LayerFilter(out var allFeatures, out var large, out var kind);
            large.IsSelected = true;

            // Large was the only chosen query, so clearing it leaves nothing and all-features is
            // chosen again.
            large.IsSelected = false;

            Assert.Null(filter.WhereClause);
            Assert.True(allFeatures.IsSelected);
        }

        [Fact]
        public void LayerFilterAllFeaturesCannotBeClearedDirectly()
        {
            var filter = LayerFilter(out var allFeatures, out var large, out var kind);

            // With no other query chosen, the unselect is refused and the filter stays on all
            // features.
            allFeatures.IsSelected = false;

            Assert.True(allFeatures.IsSelected);
            Assert.Null(filter.WhereClause);
        }
    }
}
