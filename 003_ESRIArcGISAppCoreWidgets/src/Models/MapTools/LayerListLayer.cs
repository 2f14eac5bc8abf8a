/*
 * A data contract with no members, so it serializes as an empty object.
 */
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [DataContract]
    internal class LayerListLayer
    {
    }
}
