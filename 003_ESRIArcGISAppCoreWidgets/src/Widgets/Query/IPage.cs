namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
	/// <summary>
	/// A panel of the query widget; the page number orders the slide transitions.
	/// </summary>
	internal interface IPage
	{
		int PageNumber { get; }
	}
}
