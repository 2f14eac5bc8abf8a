using System.Linq;
using ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    /// <summary>
    /// The filter of a filtered data source made from a web map layer's feature filter: the where
    /// clauses of its filter blocks, all of which a feature must meet.
    /// </summary>
    internal class RelationshipFilter : Models.Query
    {
        public RelationshipFilter(FeatureFilter featureFilter)
        {
            FeatureFilter = featureFilter;
            WhereClause = string.Join(" AND ", featureFilter.FilterBlocks
                .Select(block => block.ContainsKey("where") ? block["where"] as string : null)
                .Where(where => !string.IsNullOrEmpty(where))
                .Select(where => "(" + where + ")"));
        }

        public FeatureFilter FeatureFilter { get; private set; }
    }
}
