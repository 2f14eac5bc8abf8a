namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Select
{
    /// <summary>
    /// Defines the shapes used for selection
    /// </summary>
    public enum SelectShapeTool
    {
        /// <summary>
        /// Rectangle is 0, so it is the default selection shape.
        /// </summary>
        Rectangle,
        Circle,
        FreehandPolygon
    }
}
