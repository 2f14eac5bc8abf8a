/*
 * A bookmarks map tool; it adds no fields, so the Type set by its constructor is all it saves.
 */
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [DataContract]
    [ExportMapTool(DisplayName = "BookmarksTool", Description = "BookmarksToolDescription")]
    class BookmarksTool : MapTool
    {
        public BookmarksTool()
        {
            Type = MapToolType.BookmarksTool;
        }
    }
}
