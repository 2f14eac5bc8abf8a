using System.Collections.Generic;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Infrastructure.Webmap.Models;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    /// <summary>
    /// Place finder tool; it saves the coordinate notations it searches besides the locators.
    /// </summary>
    [DataContract]
    [ExportMapTool(DisplayName = "PlaceFinderTool", Description = "PlaceFinderToolDescription")]
    class PlaceFinderTool : MapTool
    {
        public PlaceFinderTool()
        {
            Type = MapToolType.PlaceFinderTool;
        }

        [DataMember(Name = "coordinateNotations")]
        public List<CoordinateNotationType> CoordinateNotations { get; set; }
    }
}
