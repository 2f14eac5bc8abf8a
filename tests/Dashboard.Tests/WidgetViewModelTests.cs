using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Dialogs;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.FeatureService;
using Xunit;
using ModelQuery = ESRI.ArcGIS.AppCore.Widgets.Models.Query;
using Query = ESRI.ArcGIS.AppCore.Widgets.Query;

namespace Dashboard.Tests
{
    // The chart widgets (their models keep WPF colours), the query parameters (a WPF value converter) and add-in
    // widgets (configured with a Window) can't be loaded under Mono, which has no PresentationCore or PresentationFramework.
    public class WidgetViewModelTests
    {
        private class Source : DataSource
        {
            public Source(FeatureLayer layer)
            {
                Id = "source";
                FeatureLayer = layer;
            }

            public override Task<QueryResult> ExecuteQuery(Query query = null)
            {
                return Task.FromResult(new QueryResult());
            }

            public override Task<QueryResult> ExecuteQueryStatistic(Statistic statistic, Query query)
            {
                return Task.FromResult(new QueryResult());
            }
        }

        [Fact]
        public void DataSourceFilterKeepsTheCurrentExtentChoice()
        {
            var info = new FeatureLayerInfo();
            info.Fields.Add(new Field { Name = "POP", Type = Field.FieldType.Integer });
            var source = new Source(new FeatureLayer { LayerInfo = info });
            var filter = new ModelQuery { WhereClause = "POP > 10", UseCurrentExtent = true };

            // As the data sources dialog edits a filter, and as a query widget edits a query.
            var dialog = new QueryDefinitionDialogViewModel(source, filter) { ShowName = false, AllowParameters = false, AllowSpatialFilter = true };
            var query = new QueryDefinitionDialogViewModel(source, filter);

            Assert.True(dialog.CreateQuery().UseCurrentExtent);
            Assert.Equal("POP > 10", dialog.CreateQuery().WhereClause);
            Assert.False(query.CreateQuery().UseCurrentExtent);
        }
    }
}
