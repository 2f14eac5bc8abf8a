using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Widgets.UserControls;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [DataContract]
    class MeasureTool : MapTool
    {
        /// <summary>
        /// Measure tool; it adds no serialized members to MapTool.
        /// </summary>
        public MeasureTool()
            : base()
        {
        }
    }
}
