using System;
using System.Collections.Generic;
using System.Globalization;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Helpers;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using Query = ESRI.ArcGIS.AppCore.Widgets.Models.Query;
using Xunit;

namespace Dashboard.Tests
{
    public class WidgetsQueryTests
    {
        [Fact]
        public void QueryDefinitionWithParametersIsWrittenAndReadBack()
        {
            var query = new Query
            {
                Name = "Recent large",
                WhereClause = "POP > {0} and CREATED >= {1}",
                Parameters = new List<QueryParameter>
                {
                    new InputQueryParameter { Field = "POP", Operator = ">", DefaultValue = "1000", Prompt = "Population", DateValueType = DateValueType.Absolute },
                    new DateQueryParameter { Field = "CREATED", Operator = ">=", Type = RelativeDateType.Past, RelativeValue = "3", RelativeUnit = RelativeDateUnit.Days }
                }
            };

            var json = new JsonSerializer().SaveObject(query);
            var read = new JsonSerializer().LoadObject<Query>(json);

            Assert.Equal("Recent large", read.Name);
            Assert.Equal(query.WhereClause, read.WhereClause);
            var input = Assert.IsType<InputQueryParameter>(read.Parameters[0]);
            Assert.Equal("1000", input.DefaultValue);
            Assert.Equal("Population", input.Prompt);
            var date = Assert.IsType<DateQueryParameter>(read.Parameters[1]);
            Assert.Equal(RelativeDateUnit.Days, date.RelativeUnit);
            Assert.Contains("\"relativeUnit\":\"days\"", json);
        }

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

        [Fact]
        public void DockingAndTabletLayoutsAreWrittenAndReadBack()
        {
            var layout = new DockingLayout
            {
                Root = new WidgetDockingContent { WidgetId = "map" },
                Windows = new[] { new WindowInfo { Position = "10,20", Size = "400,300", Layout = new WidgetDockingContent { WidgetId = "list" } } }
            };
            var tablet = new TabletLayout { MapWidgetId = "map", Panels = new[] { new Panel { LayoutType = PanelType.Halves, WidgetIds = new[] { "list", "gauge" } } } };

            var layoutJson = new JsonSerializer().SaveObject(layout);
            var readLayout = new JsonSerializer().LoadObject<DockingLayout>(layoutJson);
            var readTablet = new JsonSerializer().LoadObject<TabletLayout>(new JsonSerializer().SaveObject(tablet));

            Assert.Equal("map", Assert.IsType<WidgetDockingContent>(readLayout.Root).WidgetId);
            Assert.Equal("400,300", readLayout.Windows[0].Size);
            Assert.Equal("list", ((WidgetDockingContent)readLayout.Windows[0].Layout).WidgetId);
            Assert.Contains("\"type\":\"widget\"", layoutJson);
            Assert.Equal(PanelType.Halves, readTablet.Panels[0].LayoutType);
            Assert.Equal(new[] { "list", "gauge" }, readTablet.Panels[0].WidgetIds);
        }
    }
}
