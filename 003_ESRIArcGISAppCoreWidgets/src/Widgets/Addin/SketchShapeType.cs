namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Addin
{
    /// <summary>
    /// Sketch shape types.
    /// </summary>
    internal enum SketchShapeType
    {
        /// <summary>
        /// No sketch.
        /// </summary>
        None,

        /// <summary>
        /// Point sketch.
        /// </summary>
        Point,

        /// <summary>
        /// Line sketch.
        /// </summary>
        Line,

        /// <summary>
        /// Polyline sketch.
        /// </summary>
        Polyline,

        /// <summary>
        /// Free hand Poline sketch.
        /// </summary>
        Freehand_Polyline,

        /// <summary>
        /// Extent sketch.
        /// </summary>
        Extent,

        /// <summary>
        /// Circle sketck.
        /// </summary>
        Circle,

        /// <summary>
        /// Polygon sketch.
        /// </summary>
        Polygon,

        /// <summary>
        /// Free hand Polygon sketch.
        /// </summary>
        Freehand_Polygon
    }
}
