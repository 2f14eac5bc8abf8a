namespace ESRI.ArcGIS.AppCore.Widgets.Infrastructure
{
    /// <summary>
    /// Defines the application themes
    /// </summary>
    public enum Theme
    {
        /// <summary>
        /// No EnumMember values, so these are used by member name.
        /// </summary>
        Light,
        Medium,
        Dark
    }

    /// <summary>
    /// Defines the widget text sizes
    /// </summary>
    public enum WidgetTextSize
    {
        Small,
        Medium,
        Large
    }
}
