/*
 * Tests core dashboard services end to end. An operation view holding a map widget, a layer filter
 * tool, a feature action and a docking layout is saved to JSON through AppCore and read back.
 * QueryDefinitionViewModel parses where clauses into predicates against a layer's fields and
 * writes them back. AppSettings persist across instances, and a web extension manifest served by a
 * local PortalListener becomes a widget add-in. A progress dialog over a failed task is also
 * checked. Layer gives the query tests a feature layer with only POP and NAME fields.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Widgets.Dialogs;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.FeatureService;
using Xunit;
using ModelQuery = ESRI.ArcGIS.AppCore.Widgets.Models.Query;

namespace Dashboard.Tests
{
    public class WidgetsCoreTests
    {
        /// <summary>
        /// Only the fields listed in LayerInfo are known, so any other field name in a where clause
        /// fails to parse, as the unknown-field test shows with AREA.
        /// </summary>
        private static FeatureLayer Layer()
        {
            var info = new FeatureLayerInfo();
            info.Fields.Add(new Field { Name = "POP", Type = Field.FieldType.Integer });
            info.Fields.Add(new Field { Name = "NAME", Type = Field.FieldType.String });
            return new FeatureLayer { LayerInfo = info };
        }

        [Fact]
        public void OperationViewIsWrittenAndReadBack()
        {
            var map = new MapWidget
            {
                Id = "map1",
                MapId = "web-map",
                MapTools = new List<MapTool> { new LayerFilteringTool { QueryCollections = new[] { new QueryCollection { LayerId = "parcels", Queries = new[] { new ModelQuery { Name = "Large", WhereClause = "POP > 1000", Parameters = new List<QueryParameter> { new DateQueryParameter { Field = "CREATED", Operator = ">=", RelativeUnit = RelativeDateUnit.Days } } } } } } } },
                FeatureActions = new List<FeatureAction> { new ZoomToAction() }
            };
            // The basemap is set through ChangeBasemap, and the round trip checks that it comes
            // back as Basemap.
            map.ChangeBasemap("Topographic");
            var view = new OperationView
            {
                AddInIds = new[] { "addin1" },
                Widgets = new Widget[] { map },
                Layout = new DockingLayout { Root = new WidgetDockingContent { WidgetId = "map1" } },
                Interval = 5,
                IntervalType = IntervalType.PerLayer
            };

            var json = AppCore.SaveObject(view);
            var read = (OperationView)AppCore.ReadObject(typeof(OperationView), json);
            // The same JSON read as ConfigurationAddIns must give the add-in ids, so that type can
            // pick them out of a full operation view.
            var addIns = (ConfigurationAddIns)AppCore.ReadObject(typeof(ConfigurationAddIns), json);

            // Version is never set here, yet 1.2 is expected after the round trip.
            Assert.Equal("1.2", read.Version);
            Assert.Equal(new[] { "addin1" }, addIns.AddInIds);
            Assert.Equal(IntervalType.PerLayer, read.IntervalType);
            // Enums are written as camel-case strings such as perLayer and days, not as numbers.
            Assert.Contains("\"intervalType\":\"perLayer\"", json);
            Assert.Contains("\"relativeUnit\":\"days\"", json);
            var readMap = Assert.IsType<MapWidget>(Assert.Single(read.Widgets));
            Assert.Equal("web-map", readMap.MapId);
            Assert.Equal("Topographic", readMap.Basemap);
            var tool = Assert.IsType<LayerFilteringTool>(Assert.Single(readMap.MapTools));
            Assert.Equal("POP > 1000", tool.QueryCollections[0].Queries[0].WhereClause);
            // The action's Id is never set here, so this checks that whatever Id it was given
            // survives the round trip.
            Assert.Equal(map.FeatureActions[0].Id, Assert.IsType<ZoomToAction>(Assert.Single(readMap.FeatureActions)).Id);
            Assert.Equal("map1", Assert.IsType<WidgetDockingContent>(read.Layout.Root).WidgetId);
        }

        [Fact]
        public void QueryDefinitionIsParsedAndWrittenBack()
        {
            var definition = new QueryDefinitionViewModel(null) { FeatureLayer = Layer() };
            // The clause mixes a parenthesised group, a LIKE with a doubled quote and IS NULL, to
            // exercise nesting and escaping together.
            var query = new ModelQuery { Name = "Named", WhereClause = "POP >= 10 AND (NAME like '%O''Neil%' OR NAME IS NULL)" };

            definition.InitializeUsingExistingQuery(query);
            var written = new ModelQuery();
            definition.UpdateQuery(written);

            Assert.Null(definition.ParseError);
            // Predicates[1] is the group after POP >= 10. Its PredicateConnector is And, matching
            // the AND before the parentheses rather than the OR inside them.
            var group = Assert.IsType<CompoundPredicate>(definition.RootPredicate.Predicates[1]);
            Assert.Equal(LogicalOperator.And, group.PredicateConnector);
            // The doubled quote is unescaped and the % wildcards are dropped, leaving O'Neil.
            Assert.Equal("O'Neil", ((SimplePredicate)group.Predicates[0]).Value);
            // Written back, the logical operators are lower case and a space comes before the
            // closing parenthesis. The LIKE text is escaped and wrapped in % again.
            Assert.Equal("POP >= 10 and (NAME like '%O''Neil%' or NAME IS NULL )", written.WhereClause);
        }

        // A date condition read and written back under a culture that puts the day first keeps its date.
        [Fact]
        public void QueryDefinitionKeepsAnAbsoluteDateUnderADayFirstCulture()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE puts the day first, so a parse or format that followed the current culture
            // would change the date. The old culture is restored in finally so that other tests
            // are not affected.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var layer = Layer();
                layer.LayerInfo.Fields.Add(new Field { Name = "CREATED", Type = Field.FieldType.Date });
                var definition = new QueryDefinitionViewModel(null) { FeatureLayer = layer };

                definition.InitializeUsingExistingQuery(new ModelQuery { Name = "Dated", WhereClause = "CREATED > '2020-12-31 12:00:00'" });
                var written = new ModelQuery();
                definition.UpdateQuery(written);

                Assert.Null(definition.ParseError);
                // Trim allows for whitespace at the end of the written clause.
                Assert.EndsWith("'2020-12-31 12:00:00'", written.WhereClause.Trim());
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void QueryDefinitionWithAnUnknownFieldReportsTheParseError()
        {
            var definition = new QueryDefinitionViewModel(null) { FeatureLayer = Layer() };

            definition.InitializeUsingExistingQuery(new ModelQuery { Name = "Bad", WhereClause = "AREA > 5" });

            Assert.Equal("Invalid field name.", definition.ParseError);
            // After a parse error, no criteria are kept.
            Assert.False(definition.HasCriteria);
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            // Random values ensure that what is read back comes from this save, not from a default
            // or an earlier run.
            var theme = System.Guid.NewGuid().ToString();
            var chat = System.Guid.NewGuid().ToString();
            var settings = new AppSettings { Theme = theme };
            settings.WidgetSettings = new SerializableDictionary<string, string> { { "chat", chat } };
            settings.Save();

            // A new instance reads what Save wrote, so the settings outlive the instance that
            // saved them.
            var read = new AppSettings();

            Assert.Equal(theme, read.Theme);
            Assert.Equal(chat, read.WidgetSettings["chat"]);
        }

        [Fact]
        public async Task WebExtensionManifestIsReadIntoAnAddInInfo()
        {
            // The listener answers every request with the same manifest JSON, whatever the path.
            using (var listener = new PortalListener((request, body, response) =>
                "{\"type\":\"Widget\",\"title\":\"Counter\",\"runtime\":{\"path\":\"index.html\"},\"configuration\":{\"path\":\"config.html\",\"requireDataSource\":true}}"))
            {
                var manifest = listener.Url + "ext/manifest.json";

                // The later lookups by this manifest URL expect the info that this call found.
                var found = await CrossPlatformAddInHelper.FindDebugAddinInfo(manifest);

                Assert.True(found);
                var info = CrossPlatformAddInHelper.GetAddinInfo<WidgetAddinInfo>(manifest);
                Assert.Equal("Counter", info.Title);
                Assert.True(info.IsLocalItem);
                Assert.True(info.ConfigurationInfo.RequireDataSource);
                // The runtime URL is the manifest's folder joined with runtime.path, with a locale
                // query parameter appended.
                Assert.StartsWith(listener.Url + "ext/index.html?locale=", info.RuntimeInfo.Url);
                Assert.Contains(info, CrossPlatformAddInHelper.FindWidgetAddinInfos());
            }
        }

        // The progress dialog of a save that fails: it closes with false, so the view is not marked saved.
        [Fact]
        public async Task ProgressDialogOfAFailedSaveClosesWithFalse()
        {
            // A lambda that throws makes Task.Run return a faulted task, as a save refused by the
            // server would.
            var dialog = new ProgressDialogViewModel(Task.Run(() => throw new System.Net.WebException("refused")), "Save", "Saving");

            // Polls up to 100 times at 50 ms, about five seconds, until the dialog sets a result,
            // because it reacts to the task asynchronously.
            for (var i = 0; i < 100 && dialog.DialogResult == null; i++)
                await Task.Delay(50);

            Assert.False(dialog.DialogResult);
        }
    }
}
