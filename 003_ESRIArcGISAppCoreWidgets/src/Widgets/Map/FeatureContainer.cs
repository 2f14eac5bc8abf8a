using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    /// <summary>
    /// Holds a web map feature layer under the web map layer's id.
    /// </summary>
    internal class FeatureContainer
    {
        public FeatureContainer(FeatureLayer featureLayer)
        {
            FeatureLayer = featureLayer;
        }

        public FeatureLayer FeatureLayer { get; private set; }

        public string Id { get; set; }

        // Whether the container keeps the layer's edit session.
        public bool HandlesSession { get; set; }
    }
}
