using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
	/// <summary>
	/// First panel of the query widget: the list of the widget's queries.
	/// </summary>
	internal class QueryListViewModel : ViewModel, IPage
	{
		public QueryListViewModel(QueryWidgetViewModel widget)
		{
			Widget = widget;
		}

		public QueryWidgetViewModel Widget { get; private set; }

		public int PageNumber
		{
			get { return 0; }
		}
	}
}
