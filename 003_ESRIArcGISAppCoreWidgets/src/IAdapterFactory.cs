namespace ESRI.ArcGIS.AppCore.Widgets
{
    /// <summary>
    /// Creates adapters for widgets, map tools and feature actions
    /// </summary>
    internal interface IAdapterFactory
    {
        /// <summary>
        /// Each method takes an untyped plug-in object and wraps it in the matching adapter.
        /// </summary>
        IWidgetAdapter CreateWidget(object obj);
        IMapToolAdapter CreateMapTool(object obj);
        IFeatureActionAdapter CreateFeatureAction(object obj);
    }
}
