/*
 * A map tool that links map extents, saving a level-of-detail offset and a scale factor.
 */
using System.Runtime.Serialization;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [DataContract]
    class LinkExtentsTool : MapTool
    {
        [DataMember(Name="lodOffset")]
        public int LevelOfDetailOffset { get; set; }
        [DataMember(Name="scaleFactor")]
        public double ScaleFactor { get; set; }

        public LinkExtentsTool()
            : base()
        {
            Type = MapToolType.LinkExtentsTool;
            // Tools created in code start with an offset of 1 and a factor of 1.0.
            LevelOfDetailOffset = 1;
            ScaleFactor = 1.0;
        }
    }
}
