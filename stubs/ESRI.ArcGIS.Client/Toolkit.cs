// Stand-in for the mapping runtime's toolkit controls, data-source layers and tiled basemaps (values only, nothing drawn).
using System.Collections.Generic;

namespace ESRI.ArcGIS.Client.Toolkit
{
    public enum MapUnits { Undefined, DecimalDegrees, Meters, Feet }

    public class Legend
    {
        public IEnumerable<Primitives.LayerItemViewModel> LayerItems { get; set; }
    }
}

namespace ESRI.ArcGIS.Client.Toolkit.Primitives
{
    public class LegendItemViewModel
    {
        public object Tag { get; set; }
    }

    public class LayerItemViewModel : LegendItemViewModel
    {
        public Layer Layer { get; set; }
        public IEnumerable<LegendItemViewModel> LegendItems { get; set; }
    }
}

namespace ESRI.ArcGIS.Client.Toolkit.DataSources
{
    public class KmlLayer : Layer { }
    public class GeoRssLayer : GraphicsLayer
    {
        /// <summary>
        /// Does nothing here; the runtime's GeoRSS layer reloads its feed.
        /// </summary>
        public void Update() { }
    }
}

namespace ESRI.ArcGIS.Client.Bing
{
    public class TileLayer : TiledLayer { }
}
