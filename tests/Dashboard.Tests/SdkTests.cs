/*
 * Checks the public SDK DataSource wrapper: how it maps its Query and Statistic onto the inner
 * AppCore data source, and which arguments it rejects. RecordingSource keeps the last statistic
 * and query it was called with and returns canned results. Wrap builds the wrapper through its
 * non-public constructor, which takes the inner source.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using ESRI.ArcGIS.OperationsDashboard;
using Xunit;
using Inner = ESRI.ArcGIS.AppCore.Widgets;

namespace Dashboard.Tests
{
    public class SdkTests
    {
        /// <summary>
        /// ExecuteQuery returns an empty feature array and ExecuteQueryStatistic returns a canceled
        /// result, so a test can see whether the wrapper passes the inner result's Canceled flag
        /// through.
        /// </summary>
        private class RecordingSource : Inner.DataSource
        {
            public Inner.Statistic Statistic;
            public Inner.Query Query;

            public override Task<Inner.QueryResult> ExecuteQuery(Inner.Query query = null)
            {
                Query = query;
                return Task.FromResult(new Inner.QueryResult { Features = new ESRI.ArcGIS.Client.Graphic[0] });
            }

            public override Task<Inner.QueryResult> ExecuteQueryStatistic(Inner.Statistic statistic, Inner.Query query)
            {
                Statistic = statistic;
                Query = query;
                return Task.FromResult(new Inner.QueryResult { Canceled = true });
            }
        }

        private static DataSource Wrap(Inner.DataSource inner)
        {
            // With NonPublic | Instance, Activator finds the constructor that takes one inner
            // DataSource; if no such constructor exists, it throws MissingMethodException.
            return (DataSource)Activator.CreateInstance(typeof(DataSource), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { inner }, null);
        }

        [Fact]
        public async Task StatisticQueryIsMappedOntoTheWrappedSource()
        {
            var inner = new RecordingSource();
            // The arguments are the where clause, fields, sort field and sort order, and each is
            // checked below on the inner query.
            var query = new Query("POP > 10", new[] { "POP" }, "NAME", ESRI.ArcGIS.Client.Tasks.SortOrder.Descending);

            var result = await Wrap(inner).ExecuteQueryStatisticAsync(Statistic.Max, query);

            Assert.Equal(Inner.Statistic.Max, inner.Statistic);
            Assert.Equal("POP > 10", inner.Query.WhereClause);
            Assert.Equal(new[] { "POP" }, inner.Query.Fields);
            Assert.Equal("NAME", inner.Query.SortField);
            Assert.Equal(Inner.SortOrder.Descending, inner.Query.SortOrder);
            // The statistic query reaches the inner source with ReturnGeometry false.
            Assert.False(inner.Query.ReturnGeometry);
            // The result is stamped with the inner source's Id.
            Assert.Equal(inner.Id, result.DataSourceId);
            Assert.True(result.Canceled);
        }

        [Fact]
        public async Task UndefinedStatisticFallsBackToSum()
        {
            var inner = new RecordingSource();

            // 99 is not a defined Statistic value, and the wrapper maps it to Sum instead of
            // failing.
            await Wrap(inner).ExecuteQueryStatisticAsync((Statistic)99, new Query());

            Assert.Equal(Inner.Statistic.Sum, inner.Statistic);
        }

        [Fact]
        public async Task ObjectIdQueryRejectsAWhereClauseAndAMissingQuery()
        {
            var source = Wrap(new RecordingSource());

            // An object id query must not carry its own where clause, and a null query is rejected
            // with ArgumentNullException.
            await Assert.ThrowsAsync<ArgumentException>(() => source.ExecuteQueryObjectIdsAsync(new[] { 1 }, new Query("POP > 10")));
            await Assert.ThrowsAsync<ArgumentNullException>(() => source.ExecuteQueryAsync(null));
        }
    }
}
