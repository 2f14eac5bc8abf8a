namespace ESRI.ArcGIS.OperationsDashboard.Internal.Controls
{
    /// <summary>
    /// Where a widget is docked relative to a split container.
    /// </summary>
    enum DockPosition
    {
        Left,
        Top,
        Right,
        Bottom,
        Center
    }
}
