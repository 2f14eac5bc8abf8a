using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Dialogs;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.BarChart;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Custom;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.PieChart;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Query;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.FeatureService;
using Xunit;
using ModelQuery = ESRI.ArcGIS.AppCore.Widgets.Models.Query;
using Query = ESRI.ArcGIS.AppCore.Widgets.Query;

namespace Dashboard.Tests
{
    // A test that needs WPF: the chart models keep colours (PresentationCore), the query parameters
    // use a value converter and an add-in widget is configured with a Window (PresentationFramework),
    // none of which Mono has. It runs where WPF is.
    internal sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (Type.GetType("System.Windows.Media.Color, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null ||
                Type.GetType("System.Windows.Data.IValueConverter, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                Skip = "needs WPF (PresentationCore, PresentationFramework), which Mono lacks";
        }
    }

    // An add-in widget that keeps its data source id, as the example add-in does.
    [DataContract]
    public class NoteWidget : ESRI.ArcGIS.OperationsDashboard.IWidget
    {
        [DataMember(Name = "dataSourceId")]
        private string _dataSourceId;

        public string Id { get; set; }
        public string Caption { get; set; }
        public bool CanConfigure { get { return true; } }
        public string[] DataSourceIds { get { return _dataSourceId == null ? new string[0] : new[] { _dataSourceId }; } }
        public string MapWidgetId { get { return null; } }
        public void OnActivated() { }
        public void OnDeactivated() { }
        public bool Configure(Window owner, IList<ESRI.ArcGIS.OperationsDashboard.DataSource> dataSources) { return false; }
        public void OnRefresh(ESRI.ArcGIS.OperationsDashboard.DataSource dataSource) { }
        public void OnRemove(ESRI.ArcGIS.OperationsDashboard.DataSource dataSource) { }

        public NoteWidget Using(string dataSourceId)
        {
            _dataSourceId = dataSourceId;
            return this;
        }
    }

    public class WidgetViewModelTests
    {
        // A data source whose features are given by the test; it keeps the last query it was asked.
        internal class RecordingSource : DataSource
        {
            public Query Query;
            public IList<Graphic> Features = new List<Graphic>();

            public RecordingSource(FeatureLayer layer = null)
            {
                Id = "source";
                FeatureLayer = layer;
            }

            public override Task<QueryResult> ExecuteQuery(Query query = null)
            {
                Query = query;
                return Task.FromResult(new QueryResult { Features = Features });
            }

            public override Task<QueryResult> ExecuteQueryStatistic(Statistic statistic, Query query)
            {
                Query = query;
                var count = new Graphic();
                count.Attributes["Count"] = Features.Count;
                return Task.FromResult(new QueryResult { Features = new List<Graphic> { count } });
            }
        }

        internal static Graphic Feature(string name, object pop)
        {
            var feature = new Graphic();
            feature.Attributes["NAME"] = name;
            feature.Attributes["POP"] = pop;
            return feature;
        }

        // The operation view the query widget hands its results source to.
        private class View : OperationViewModel
        {
            public readonly List<DataSource> Updated = new List<DataSource>();

            public View() { Instance = this; }

            public override IEnumerable<WidgetViewModel> Widgets { get { return new WidgetViewModel[0]; } }
            public override ObservableCollection<DataSource> StandaloneDataSources { get; protected set; }
            public override PortalItemViewModel ContentItem { get; protected set; }
            public override int Interval { get; set; }
            public override IntervalType IntervalType { get; set; }
            public override IEnumerable<string> AddInIds { get { return new string[0]; } }
            public override bool IsConfiguring { get; set; }
            public override bool IsInitialized { get; protected set; }
            public override void NotifyDataSourceUpdated(DataSource dataSource) { }
            public override void NotifyDataSourceRemoved(DataSource dataSource) { }
            public override IList<DataSource> GetDataSources() { return new List<DataSource>(); }
            public override void UpdateDataSource(DataSource dataSource) { Updated.Add(dataSource); }
            public override DataSource FindDataSource(string id) { return null; }
            public override WidgetViewModel FindWidget(string id) { return null; }
        }

        [WpfFact]
        public void AddInWidgetIsSavedAndRebuiltWithItsStateAndId()
        {
            var widget = new CustomWidget(new NoteWidget { Caption = "Notes" }.Using("source")) { Id = "w1" };

            var json = AppCore.SaveObject(new OperationView { Widgets = new Widget[] { widget } });
            var read = (OperationView)AppCore.ReadObject(typeof(OperationView), json);

            var custom = Assert.IsType<CustomWidget>(Assert.Single(read.Widgets));
            var viewModel = new CustomWidgetViewModel(custom);
            Assert.Equal("Notes", custom.Caption);
            Assert.Equal(new[] { "source" }, viewModel.DataSourceIds);
            Assert.Equal("w1", custom.Adapter.Id);
        }

        [Fact]
        public void DataSourceFilterKeepsTheCurrentExtentChoice()
        {
            var info = new FeatureLayerInfo();
            info.Fields.Add(new Field { Name = "POP", Type = Field.FieldType.Integer });
            var source = new RecordingSource(new FeatureLayer { LayerInfo = info });
            var filter = new ModelQuery { WhereClause = "POP > 10", UseCurrentExtent = true };

            // As the data sources dialog edits a filter, and as a query widget edits a query.
            var dialog = new QueryDefinitionDialogViewModel(source, filter) { ShowName = false, AllowParameters = false, AllowSpatialFilter = true };
            var query = new QueryDefinitionDialogViewModel(source, filter);

            Assert.True(dialog.CreateQuery().UseCurrentExtent);
            Assert.Equal("POP > 10", dialog.CreateQuery().WhereClause);
            Assert.False(query.CreateQuery().UseCurrentExtent);
        }

        [WpfFact]
        public void QueryWithAnInputParameterRunsWithTheTypedValue()
        {
            var view = new View();
            var info = new FeatureLayerInfo();
            info.Fields.Add(new Field { Name = "POP", Type = Field.FieldType.Integer });
            var source = new RecordingSource(new FeatureLayer { LayerInfo = info });
            source.Features.Add(Feature("A", 6000));
            var widget = new QueryWidget
            {
                Caption = "Places",
                DataSourceId = source.Id,
                Queries = new[]
                {
                    new ModelQuery
                    {
                        Name = "Large", WhereClause = "{0}",
                        Parameters = new List<QueryParameter> { new InputQueryParameter { Field = "POP", Operator = ">", DefaultValue = "1000", Prompt = "Population" } }
                    }
                }
            };
            var widgetViewModel = new QueryWidgetViewModel(widget);
            widgetViewModel.DataSourceUpdated(source);

            // The list runs the query: it first asks for the parameter, then runs with the value.
            ((QueryListViewModel)widgetViewModel.ActivePanel).Execute(widgetViewModel.Queries[0]);
            var parameters = Assert.IsType<QueryParametersViewModel>(widgetViewModel.ActivePanel);
            parameters.Parameters[0].Predicate.Value = "5000";
            parameters.ExecuteQuery();

            Assert.IsType<QueryResultsViewModel>(widgetViewModel.ActivePanel);
            Assert.Equal("POP > 5000", widget.ResultsDataSource.WhereClause);
            Assert.Contains(widget.ResultsDataSource, view.Updated);
            Assert.Equal("POP > 5000", source.Query.WhereClause);
            Assert.Equal(1, widgetViewModel.CurrentQuery.ResultCount);
        }

        [WpfFact]
        public void BarChartShowsABarPerFeatureOfItsDataSource()
        {
            var source = new RecordingSource();
            source.Features.Add(Feature("A", 10));
            source.Features.Add(Feature("B", 25));
            var widget = new BarChartWidget { DataSourceId = source.Id, Fields = new[] { "POP" }, LabelField = "NAME" };

            var chart = new BarChartWidgetViewModel(widget);
            chart.DataSourceUpdated(source);

            Assert.Equal(new[] { "A", "B" }, chart.ChartData.Select(bar => bar.Label));
            Assert.Equal(new[] { 10.0, 25 }, chart.ChartData.Select(bar => bar.Value));
            Assert.Contains("NAME", source.Query.Fields);
        }

        [WpfFact]
        public void NewPieChartDrawsASlicePerFeature()
        {
            var source = new RecordingSource();
            source.Features.Add(Feature("A", 10));
            source.Features.Add(Feature("B", 30));
            var widget = new PieChartWidget { DataSourceId = source.Id, Fields = new[] { "POP" } };

            var chart = new PieChartWidgetViewModel(widget);
            chart.DataSourceUpdated(source);

            Assert.Equal(new[] { 10.0, 30 }, chart.ChartData.Select(slice => slice.Value));
        }
    }
}
