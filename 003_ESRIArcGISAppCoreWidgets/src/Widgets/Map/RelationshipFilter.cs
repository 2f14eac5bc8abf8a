using ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    /// <summary>
    /// The filter of a filtered data source made from a web map layer's feature filter.
    /// </summary>
    internal class RelationshipFilter : Models.Query
    {
        public RelationshipFilter(FeatureFilter featureFilter)
        {
            FeatureFilter = featureFilter;
        }

        public FeatureFilter FeatureFilter { get; private set; }
    }
}
