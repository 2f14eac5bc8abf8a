using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    /// <summary>
    /// Directions tool; it has no settings of its own to save.
    /// </summary>
    [DataContract]
    class DirectionsTool : MapTool
    {
        public DirectionsTool()
        {
            Type = MapToolType.DirectionsTool;
        }
    }
}
