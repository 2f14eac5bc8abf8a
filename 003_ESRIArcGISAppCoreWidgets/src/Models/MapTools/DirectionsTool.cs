using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    /// <summary>
    /// Directions tool; it saves the units its distances are given in.
    /// </summary>
    [DataContract]
    [ExportMapTool(DisplayName = "DirectionsTool", Description = "DirectionsToolDescription", ImagePath = "directions.png")]
    class DirectionsTool : MapTool
    {
        public DirectionsTool()
        {
            Type = MapToolType.DirectionsTool;
        }

        [DataMember(Name = "distanceUnits")]
        public DistanceUnits DistanceUnits { get; set; }
    }
}
