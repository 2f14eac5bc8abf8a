using System.Collections.Generic;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    // Sources that the symbology helpers provide themselves; no part of this program adds one.
    internal static class Symbology
    {
        public static readonly IList<DataSource> ProvidedDataSources = new List<DataSource>();
    }

    // Sources that the statistics helpers provide themselves; no part of this program adds one.
    internal static class Statistics
    {
        public static readonly IList<DataSource> ProvidedDataSources = new List<DataSource>();
    }
}
