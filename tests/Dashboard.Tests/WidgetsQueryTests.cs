/*
 * Tests query helpers of the widget layer. A relative date parameter writes a where clause whose
 * date syntax depends on the data source. The base DataSource statistic over in-memory features
 * skips missing values. FeaturesSource answers every query from its own Features list and sends
 * statistics to the base ExecuteQueryStatistic overload that works over a feature list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure.Helpers;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.Client;
using Xunit;

namespace Dashboard.Tests
{
    public class WidgetsQueryTests
    {
        [Fact]
        public void RelativeDateParameterWritesTheDateInTheDialectOfTheDataSource()
        {
            // Past with RelativeValue 2 and unit Hours means now minus two hours.
            var parameter = new DateQueryParameter { Field = "CREATED", Operator = ">=", Type = RelativeDateType.Past, RelativeValue = "2", RelativeUnit = RelativeDateUnit.Hours };

            // The bounds bracket the call one second either side of UTC now minus two hours, so
            // the check holds whenever the test runs.
            var before = DateTime.UtcNow.AddHours(-2).AddSeconds(-1);
            var clause = parameter.GetWhereClause(QueryDateHelper.SqlServerDataSourceName);
            var after = DateTime.UtcNow.AddHours(-2).AddSeconds(1);

            Assert.StartsWith("CREATED >= '", clause);
            // 19 characters is the length of yyyy-MM-dd HH:mm:ss, the plain quoted form written
            // for SQL Server.
            var written = DateTime.ParseExact(clause.Substring("CREATED >= '".Length, 19), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange(written, before, after);
            // For PostgreSQL, the same parameter prefixes the literal with TIMESTAMP.
            Assert.StartsWith("CREATED >= TIMESTAMP '", parameter.GetWhereClause(QueryDateHelper.PostgresDataSourceName));
        }

        // A data source that answers a statistic over its own features, as the widget data source does (that one holds
        // an image, which doesn't load under Mono).
        private class FeaturesSource : DataSource
        {
            public IList<Graphic> Features;
            public override Task<QueryResult> ExecuteQuery(ESRI.ArcGIS.AppCore.Widgets.Query query = null) => Task.FromResult(new QueryResult { Features = Features });
            public override Task<QueryResult> ExecuteQueryObjectIDs(int[] objectIDs, ESRI.ArcGIS.AppCore.Widgets.Query query) => ExecuteQuery(query);
            public override Task<QueryResult> ExecuteQueryStatistic(Statistic statistic, ESRI.ArcGIS.AppCore.Widgets.Query query) =>
                Task.FromResult(new QueryResult { Features = new[] { ExecuteQueryStatistic(statistic, Features, query) } });
        }

        // A statistic as a gauge or indicator asks for it: a feature with no value is left out, not counted as 0.
        [Fact]
        public async Task StatisticLeavesOutFeaturesWithNoValue()
        {
            // The null POP stands for a feature that has the attribute but no value.
            var source = new FeaturesSource { Features = new[] { 100, (int?)null, 300 }.Select(pop => { var g = new Graphic(); g.Attributes["POP"] = pop; return g; }).ToList() };

            var average = await source.ExecuteQueryStatistic(Statistic.Average, new ESRI.ArcGIS.AppCore.Widgets.Query { Fields = new[] { "POP" } });
            var min = await source.ExecuteQueryStatistic(Statistic.Min, new ESRI.ArcGIS.AppCore.Widgets.Query { Fields = new[] { "POP" } });

            // Average is (100 + 300) / 2 = 200, not 400 / 3, and Min is 100, not 0. Both come back
            // as doubles.
            Assert.Equal(200.0, average.Features.Single().Attributes["POP"]);
            Assert.Equal(100.0, min.Features.Single().Attributes["POP"]);
        }
    }
}
