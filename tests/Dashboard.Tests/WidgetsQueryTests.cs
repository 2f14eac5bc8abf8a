using System;
using System.Globalization;
using ESRI.ArcGIS.AppCore.Infrastructure.Helpers;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using Xunit;

namespace Dashboard.Tests
{
    public class WidgetsQueryTests
    {
        [Fact]
        public void RelativeDateParameterWritesTheDateInTheDialectOfTheDataSource()
        {
            var parameter = new DateQueryParameter { Field = "CREATED", Operator = ">=", Type = RelativeDateType.Past, RelativeValue = "2", RelativeUnit = RelativeDateUnit.Hours };

            var before = DateTime.UtcNow.AddHours(-2).AddSeconds(-1);
            var clause = parameter.GetWhereClause(QueryDateHelper.SqlServerDataSourceName);
            var after = DateTime.UtcNow.AddHours(-2).AddSeconds(1);

            Assert.StartsWith("CREATED >= '", clause);
            var written = DateTime.ParseExact(clause.Substring("CREATED >= '".Length, 19), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange(written, before, after);
            Assert.StartsWith("CREATED >= TIMESTAMP '", parameter.GetWhereClause(QueryDateHelper.PostgresDataSourceName));
        }

    }
}
