using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.Toolbars
{
    /// <summary>
    /// Chat drawing map tools.
    /// </summary>
    public enum ChatGraphicTool
    {
        /// <summary>
        /// Point tool.
        /// </summary>
        [EnumMember(Value = "point")]
        Point,

        /// <summary>
        /// Line tool.
        /// </summary>
        [EnumMember(Value = "line")]
        Line,

        /// <summary>
        /// Free hand tool.
        /// </summary>
        [EnumMember(Value = "freehand")]
        Freehand,

        /// <summary>
        /// Polygon tool.
        /// </summary>
        [EnumMember(Value = "polygon")]
        Polygon,

        /// <summary>
        /// Ellipse tool.
        /// </summary>
        [EnumMember(Value = "ellipse")]
        Ellipse,

        /// <summary>
        /// Rectangle tool.
        /// </summary>
        [EnumMember(Value = "rectangle")]
        Rectangle,

        /// <summary>
        /// Text tool.
        /// </summary>
        [EnumMember(Value = "text")]
        Text,

        /// <summary>
        /// Right arrow tool.
        /// </summary>
        [EnumMember(Value = "rightArrow")]
        RightArrow,

        /// <summary>
        /// Line arrow tool.
        /// </summary>
        [EnumMember(Value = "lineArrow")]
        LineArrow,

        /// <summary>
        /// Free hand polygon tool.
        /// </summary>
        [EnumMember(Value = "freehandPolygon")]
        FreehandPolygon,
        /// <summary>
        /// None tool.
        /// </summary>
        [EnumMember(Value = "none")]
        None
    }

}
