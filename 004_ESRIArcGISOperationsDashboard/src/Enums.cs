namespace ESRI.ArcGIS.OperationsDashboard
{
    /// <summary>
    /// The size of the text in widgets, chosen by the user.
    /// </summary>
    public enum TextSizeMode
    {
        Small,
        Medium,
        Large
    }

    /// <summary>
    /// The kinds of portal items a ContentBrowser offers.
    /// </summary>
    public enum BrowseItemType
    {
        WebMap,
        GeocodingService,
        GeometryService,
        GeoprocessingService,
        NetworkAnalysisService
    }

    /// <summary>
    /// The statistic DataSource.ExecuteQueryStatisticAsync computes.
    /// </summary>
    public enum Statistic
    {
        Sum,
        Min,
        Max,
        Average,
        Count,
        StdDev
    }

    /// <summary>
    /// How the map follows the feature a HighlightFeatureAction highlights.
    /// </summary>
    public enum UpdateExtentType
    {
        None,
        Pan,
        Zoom
    }
}
