using System.Collections.ObjectModel;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
    /// <summary>
    /// A panel of the query widget; panels slide left towards higher page numbers.
    /// </summary>
    internal interface IPage
    {
        int PageNumber { get; }
    }

    /// <summary>
    /// The first page: the widget's queries to choose from.
    /// </summary>
    internal class QueryListViewModel : ViewModel, IPage
    {
        private readonly QueryWidgetViewModel _widget;

        public QueryListViewModel(QueryWidgetViewModel widget)
        {
            _widget = widget;
        }

        public ObservableCollection<QueryViewModel> Queries { get { return _widget.Queries; } }

        public void Execute(QueryViewModel query)
        {
            _widget.ExecuteQuery(query);
        }

        public int PageNumber { get { return 0; } }
    }

    /// <summary>
    /// The page shown while a query counts its results.
    /// </summary>
    internal class QueryExecutionViewModel : ViewModel, IPage
    {
        private readonly QueryWidgetViewModel _widget;

        public QueryExecutionViewModel(QueryWidgetViewModel widget)
        {
            _widget = widget;
        }

        public void Cancel()
        {
            _widget.CancelQuery();
        }

        public int PageNumber { get { return 2; } }
    }
}
