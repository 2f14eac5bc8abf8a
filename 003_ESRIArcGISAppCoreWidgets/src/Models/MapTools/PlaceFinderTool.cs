using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    /// <summary>
    /// Place finder tool, with no settings beyond its base type.
    /// </summary>
    [DataContract]
    class PlaceFinderTool : MapTool
    {
        public PlaceFinderTool()
        {
            Type = MapToolType.PlaceFinderTool;
        }
    }
}
