/*
 * A basemap gallery map tool with no settings of its own; the Type set by its constructor is the
 * only value it saves.
 */
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [DataContract]
    [ExportMapTool(DisplayName = "BasemapGalleryTool", Description = "BasemapGalleryToolDescription")]
    class BasemapGalleryTool : MapTool
    {
        public BasemapGalleryTool()
        {
            Type = MapToolType.BasemapGalleryTool;
        }
    }
}
