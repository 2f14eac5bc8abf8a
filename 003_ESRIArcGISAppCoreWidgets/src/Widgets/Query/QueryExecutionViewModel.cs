using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
	/// <summary>
	/// Panel shown while the query widget counts the results of the current query.
	/// </summary>
	internal class QueryExecutionViewModel : ViewModel, IPage
	{
		public QueryExecutionViewModel(QueryWidgetViewModel widget)
		{
			Widget = widget;
		}

		public QueryWidgetViewModel Widget { get; private set; }

		public int PageNumber
		{
			get { return 2; }
		}
	}
}
