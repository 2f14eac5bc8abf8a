/*
 * Sends a dashboard add-in's executeQuery message through the operation view proxy, the way the
 * script handler would, and checks both what reaches a data source and what comes back. A stub
 * view registers itself as the current instance and serves its data sources from a plain list.
 * Each test adds a stub source to that list, builds the JSON message and uses reflection to call
 * the proxy method the message names. The stub source records the statistic, query and object ids
 * it is given and answers with one fixed feature. The assertions can then inspect both the
 * translated query and the reply's features and attributes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Addins;
using ESRI.ArcGIS.AppCore.Widgets.Widgets;
using ESRI.ArcGIS.Client;
using Xunit;

namespace Dashboard.Tests
{
    // The add-in's message is read as AddinScriptHandler reads it. The handler itself, and the web
    // add-in widget whose ExecuteQuery passes the message's query on, can't load under Mono (they
    // reach WPF), so the query goes from here to the call the handler finds on the operation view
    // proxy for a web map tool or feature action.
    public class AddinQueryTests
    {
        // The open view, holding the data sources the tests query.
        private class View : OperationViewModel
        {
            /// <summary>
            /// Setting Instance here makes this view the one the proxy looks up; because OpenView
            /// is static, one view serves every test in the class.
            /// </summary>
            public View() { Instance = this; }
            /// <summary>
            /// Sources are added by Send(DataSource, ...) and never removed, so a source added by
            /// one test stays findable in later ones.
            /// </summary>
            public readonly List<DataSource> Sources = new List<DataSource>();
            public override IEnumerable<WidgetViewModel> Widgets => null;
            public override ObservableCollection<DataSource> StandaloneDataSources { get; protected set; }
            public override PortalItemViewModel ContentItem { get; protected set; }
            public override int Interval { get; set; }
            public override ESRI.ArcGIS.AppCore.Widgets.Models.IntervalType IntervalType { get; set; }
            public override IEnumerable<string> AddInIds => null;
            public override bool IsConfiguring { get; set; }
            public override bool IsInitialized { get; protected set; }
            public override void NotifyDataSourceUpdated(DataSource dataSource) { }
            public override void NotifyDataSourceRemoved(DataSource dataSource) { }
            public override IList<DataSource> GetDataSources() => Sources;
            public override void UpdateDataSource(DataSource dataSource) { }
            /// <summary>
            /// Returns null for an id nobody added, such as "gone", which the refusal test relies
            /// on.
            /// </summary>
            public override DataSource FindDataSource(string id) => Sources.FirstOrDefault(s => s.Id == id);
            public override WidgetViewModel FindWidget(string id) => null;
        }

        /// <summary>
        /// Static, so the view exists and has set Instance before the first Send runs.
        /// </summary>
        private static readonly View OpenView = new View();

        // A data source that answers from its own features.
        private class PopulationSource : DataSource
        {
            /// <summary>
            /// Each of these holds what the last call received, for the tests to assert on
            /// afterwards.
            /// </summary>
            public Statistic Statistic;
            public Query Query;
            public int[] ObjectIds;

            /// <summary>
            /// Answers every plain query with one feature whose OBJECTID is 3, the value the
            /// object-id test reads back.
            /// </summary>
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
                // The answer's attribute is keyed by the query's first field: with
                // onStatisticField "POP", Fields is ["POP"], so the reply carries POP = 4200
                // rather than AVG_POP.
                answer.Attributes[query.Fields[0]] = 4200;
                return Task.FromResult(new QueryResult { Features = new[] { answer } });
            }

            public override Task<QueryResult> ExecuteQueryObjectIDs(int[] objectIDs, Query queryIn)
            {
                ObjectIds = objectIDs;
                // Delegates after recording the ids, so an object-id query gets the same
                // one-feature reply as a plain query.
                return ExecuteQuery(queryIn);
            }
        }

        // The handler's call: the proxy's method of the message's name, given the arguments of its
        // parameters' names (null for those the message lacks).
        private static Task<Dictionary<string, object>> Send(string dataSourceId, string query)
        {
            // The message is spliced together as text, so query must be valid JSON and the id must
            // not contain a quote; the serializer turns nested objects into Dictionary<string,
            // object> and arrays into object arrays.
            var message = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(
                "{\"functionName\":\"executeQuery\",\"args\":{\"dataSourceId\":\"" + dataSourceId + "\",\"query\":" + query + "}}");
            var args = (IDictionary<string, object>)message["args"];
            // IgnoreCase lets the message's "executeQuery" match the proxy's method whatever its
            // casing.
            var method = typeof(OperationViewProxy).GetMethod((string)message["functionName"], BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
            // Arguments are matched to parameters by name, and null is passed for any the message
            // lacks. Because the call goes through Invoke, an exception thrown inside the proxy's
            // method arrives as a TargetInvocationException, with the proxy's exception as its
            // InnerException.
            return (Task<Dictionary<string, object>>)method.Invoke(OperationViewProxy.Instance, method.GetParameters().Select(p => args.ContainsKey(p.Name) ? args[p.Name] : null).ToArray());
        }

        private static Task<Dictionary<string, object>> Send(DataSource source, string query)
        {
            // Registers the source before sending, so the proxy's FindDataSource lookup by Id
            // succeeds.
            OpenView.Sources.Add(source);
            return Send(source.Id, query);
        }

        private static IDictionary<string, object> FirstAttributes(Dictionary<string, object> reply)
        {
            // Single also asserts that the reply holds exactly one feature, as the stub returns.
            var feature = ((IEnumerable<Dictionary<string, object>>)reply["features"]).Single();
            return (IDictionary<string, object>)feature["attributes"];
        }

        [Fact]
        public async Task StatisticInAnAddinQueryIsAnsweredByTheDataSource()
        {
            var source = new PopulationSource();

            // The query combines a where clause, an extent from (0,0) to (10,10) and an avg
            // statistic on POP.
            var reply = await Send(source, "{\"where\":\"POP > 10\",\"geometry\":{\"xmin\":0,\"ymin\":0,\"xmax\":10,\"ymax\":10}," +
                "\"outStatistics\":[{\"statisticType\":\"avg\",\"onStatisticField\":\"POP\",\"outStatisticFieldName\":\"AVG_POP\"}]}");

            // The add-in's "avg" must arrive as Statistic.Average, and its field as the query's
            // only field.
            Assert.Equal(Statistic.Average, source.Statistic);
            Assert.Equal(new[] { "POP" }, source.Query.Fields);
            Assert.Equal("POP > 10", source.Query.WhereClause);
            // The geometry's xmax of 10 must end up on the spatial filter's extent.
            Assert.Equal(10, source.Query.SpatialFilter.Extent.XMax);
            Assert.Equal(4200, FirstAttributes(reply)["POP"]);
        }

        [Fact]
        public async Task ObjectIdsInAnAddinQuerySelectTheDataSourcesFeatures()
        {
            var source = new PopulationSource();

            // The JSON array [3,5] must reach ExecuteQueryObjectIDs as an int array.
            var reply = await Send(source, "{\"objectIds\":[3,5]}");

            Assert.Equal(new[] { 3, 5 }, source.ObjectIds);
            Assert.Equal(3, FirstAttributes(reply)["OBJECTID"]);
        }

        [Fact]
        public async Task AddinQueryOfAnUnknownDataSourceIsRefused()
        {
            // "gone" was never added to the view, so the lookup fails synchronously inside the
            // invoked method.
            var error = await Assert.ThrowsAsync<TargetInvocationException>(() => Send("gone", "{}"));
            Assert.Equal("Datasource not found", error.InnerException.Message);
        }
    }
}
