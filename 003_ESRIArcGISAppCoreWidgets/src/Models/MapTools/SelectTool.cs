using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Widgets.UserControls;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    /// <summary>
    /// Selection tool; it adds no serialized members to the MapTool base.
    /// </summary>
    [DataContract]
    class SelectTool : MapTool
    {
        public SelectTool()
            : base()
        {
        }
    }
}
