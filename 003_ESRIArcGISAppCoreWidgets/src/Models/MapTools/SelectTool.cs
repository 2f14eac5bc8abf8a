/*
 * A selection map tool; it adds no fields, so only the Type set in its constructor is saved.
 */
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [DataContract]
    [ExportMapTool(DisplayName = "SelectTool", Description = "SelectToolDescription", ImagePath = "Select16.png")]
    class SelectTool : MapTool
    {
        public SelectTool()
            : base()
        {
            Type = MapToolType.SelectTool;
        }
    }
}
