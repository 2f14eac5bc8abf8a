/*
 * Model for the query widget. Its export flags mark it as both needing a data source and providing
 * one. It holds the source id, a description, the saved Query definitions and the data source its
 * results are published as, each changed through SetProperty.
 */
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    [DataContract(Name = "queryWidget")]
    [ExportWidget(DisplayName = "Query", Description = "QueryWidgetDescription", ImagePath = "Query.png", DataSourceRequired = true, DataSourceProvider = true)]
    internal class QueryWidget : Widget
    {
        private string _dataSourceId;
        private string _description;
        private Query[] _queries;
        private QueryWidgetDataSource _resultsDataSource;

        public QueryWidget()
        {
            Type = WidgetType.QueryWidget;
        }

        [DataMember(Name = "dataSourceId")]
        public string DataSourceId
        {
            get { return _dataSourceId; }
            set { SetProperty(ref _dataSourceId, value, "DataSourceId"); }
        }

        [DataMember(Name = "description")]
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value, "Description"); }
        }

        [DataMember(Name = "queries")]
        public Query[] Queries
        {
            get { return _queries; }
            // Only replacing the whole array raises a change notice here; editing an element in
            // place does not pass through this setter.
            set { SetProperty(ref _queries, value, "Queries"); }
        }

        [DataMember(Name = "resultsDataSource")]
        public QueryWidgetDataSource ResultsDataSource
        {
            get { return _resultsDataSource; }
            set { SetProperty(ref _resultsDataSource, value, "ResultsDataSource"); }
        }

    }
}
