using System.Windows;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Projection;
using ESRI.ArcGIS.Client.Symbols;

namespace ESRI.ArcGIS.AppCore.Mapping
{
    /// <summary>
    /// Containing helper methods for interacting with the map (Extended demo apps).
    /// </summary>
    public static class MappingUtils
    {
        /// <summary>
        /// Creates an empty graphics layer and adds it on top of the map's layers. The caller must
        /// remove it when finished with it.
        /// </summary>
        public static GraphicsLayer CreateFeedbackLayer(Map map, string id = null)
        {
            var feedbackLayer = new GraphicsLayer { ID = id };
            map.Layers.Add(feedbackLayer);
            return feedbackLayer;
        }
    }
}
