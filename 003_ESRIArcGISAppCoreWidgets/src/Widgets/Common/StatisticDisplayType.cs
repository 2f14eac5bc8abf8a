namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common
{
    /// <summary>
    /// Statistic display options.
    /// </summary>
    internal enum StatisticDisplayType
    {
        /// <summary>
        /// Show stats.
        /// </summary>
        Statistic,

        /// <summary>
        /// Show count.
        /// </summary>
        Count
    }
}
