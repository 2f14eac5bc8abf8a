/*
 * A measure map tool whose saved form holds only the Type its constructor sets.
 */
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [DataContract]
    [ExportMapTool(DisplayName = "MeasureTool", Description = "MeasureToolDescription")]
    class MeasureTool : MapTool
    {
        public MeasureTool()
            : base()
        {
            Type = MapToolType.MeasureTool;
        }
    }
}
