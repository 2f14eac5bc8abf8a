using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Addins;
using ESRI.ArcGIS.Client;
using Xunit;

namespace Dashboard.Tests
{
    // The add-in's message is read as AddinScriptHandler reads it. The handler itself, and the web
    // add-in widget whose ExecuteQuery passes the message's query on, can't load under Mono (they
    // reach WPF), so the query goes to the operation view proxy from here.
    public class AddinQueryTests
    {
        // A data source that answers from its own features.
        private class PopulationSource : DataSource
        {
            public Statistic Statistic;
            public Query Query;
            public int[] ObjectIds;

            public override Task<QueryResult> ExecuteQuery(Query query = null)
            {
                Query = query;
                var feature = new Graphic();
                feature.Attributes["OBJECTID"] = 3;
                return Task.FromResult(new QueryResult { Features = new[] { feature } });
            }

            public override Task<QueryResult> ExecuteQueryStatistic(Statistic statistic, Query query)
            {
                Statistic = statistic;
                Query = query;
                var answer = new Graphic();
                answer.Attributes[query.Fields[0]] = 4200;
                return Task.FromResult(new QueryResult { Features = new[] { answer } });
            }

            public override Task<QueryResult> ExecuteQueryObjectIDs(int[] objectIDs, Query queryIn)
            {
                ObjectIds = objectIDs;
                return ExecuteQuery(queryIn);
            }
        }

        private static Task<Dictionary<string, object>> Send(DataSource source, string query)
        {
            var message = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(
                "{\"functionName\":\"executeQuery\",\"args\":{\"dataSourceId\":\"" + source.Id + "\",\"query\":" + query + "}}");
            var args = (IDictionary<string, object>)message["args"];
            return OperationViewProxy.Instance.ExecuteQuery(source, (IDictionary<string, object>)args["query"], CancellationToken.None);
        }

        private static IDictionary<string, object> FirstAttributes(Dictionary<string, object> reply)
        {
            var feature = ((IEnumerable<Dictionary<string, object>>)reply["features"]).Single();
            return (IDictionary<string, object>)feature["attributes"];
        }

        [Fact]
        public async Task StatisticInAnAddinQueryIsAnsweredByTheDataSource()
        {
            var source = new PopulationSource();

            var reply = await Send(source, "{\"where\":\"POP > 10\",\"geometry\":{\"xmin\":0,\"ymin\":0,\"xmax\":10,\"ymax\":10}," +
                "\"outStatistics\":[{\"statisticType\":\"avg\",\"onStatisticField\":\"POP\",\"outStatisticFieldName\":\"AVG_POP\"}]}");

            Assert.Equal(Statistic.Average, source.Statistic);
            Assert.Equal(new[] { "POP" }, source.Query.Fields);
            Assert.Equal("POP > 10", source.Query.WhereClause);
            Assert.Equal(10, source.Query.SpatialFilter.Extent.XMax);
            Assert.Equal(4200, FirstAttributes(reply)["POP"]);
        }

        [Fact]
        public async Task ObjectIdsInAnAddinQuerySelectTheDataSourcesFeatures()
        {
            var source = new PopulationSource();

            var reply = await Send(source, "{\"objectIds\":[3,5]}");

            Assert.Equal(new[] { 3, 5 }, source.ObjectIds);
            Assert.Equal(3, FirstAttributes(reply)["OBJECTID"]);
        }
    }
}
