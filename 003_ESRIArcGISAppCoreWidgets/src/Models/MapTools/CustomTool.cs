using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [DataContract(Name = "customTool")]
    internal class CustomTool : MapTool
    {
        public CustomTool()
        {
            Type = MapToolType.CustomTool;
        }

        public IMapToolAdapter Adapter { get; set; }
    }
}
