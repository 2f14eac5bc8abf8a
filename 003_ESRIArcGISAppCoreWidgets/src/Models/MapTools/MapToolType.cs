using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    /// <summary>
    /// Map tool type.
    /// </summary>
    public enum MapToolType
    {
        /// <summary>
        /// Address locator.
        /// </summary>
        [EnumMember(Value = "placeFinderTool")]
        PlaceFinderTool,

        /// <summary>
        /// Select tool.
        /// </summary>
        [EnumMember(Value = "selectTool")]
        SelectTool,

        /// <summary>
        /// Basemap gallery tool.
        /// </summary>
        [EnumMember(Value = "basemapGalleryTool")]
        BasemapGalleryTool,

        /// <summary>
        /// Bookmarks tool.
        /// </summary>
        [EnumMember(Value = "bookmarksTool")]
        BookmarksTool,

        /// <summary>
        /// Map description tool
        /// </summary>
        [EnumMember(Value = "mapContentsTool")]
        MapContentsTool,

        /// <summary>
        /// Measure tool
        /// </summary>
        [EnumMember(Value="measureTool")]
        MeasureTool,

        /// <summary>
        /// Link extents tool
        /// </summary>
        [EnumMember(Value = "linkExtentsTool")]
        LinkExtentsTool,

        /// <summary>
        /// Custom tool.
        /// </summary>
        [EnumMember(Value = "customTool")]
        CustomTool,

        /// <summary>
        /// Filtering tool.
        /// </summary>
        [EnumMember(Value = "layerFilteringTool")]
        LayerFilteringTool,

        /// <summary>
        /// Directions tool.
        /// </summary>
        [EnumMember(Value = "directionsTool")]
        DirectionsTool,

        /// <summary>
        /// Drive Time tool.
        /// </summary>
        [EnumMember(Value = "drivetimeTool")]
        DriveTimeTool,

        /// <summary>
        /// Clear Selection tool.
        /// </summary>
        [EnumMember(Value = "clearSelectionTool")]
        ClearSelectionTool,

        /// <summary>
        /// Addin tool.
        /// </summary>
        [EnumMember(Value = "addinTool")]
        AddinTool
    }
}
