using System.Runtime.Serialization;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    /// <summary>
    /// Selection-clearing tool; only its type name appears in saved settings, it carries no extra
    /// fields.
    /// </summary>
    [DataContract]
    class ClearSelectionTool : MapTool
    {
        public ClearSelectionTool()
            : base()
        {
        }
    }
}
