namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    /// <summary>
    /// A readonly collection of supported projections, do not modify unless for a bug fix or to include another projection
    /// these constants are used as fall back to default.
    /// </summary>
    internal static class WKIDs
    {
        /// <summary>
        /// Gets the supported WKID number for World_Cylindrical_Equal_Area.
        /// </summary>
        /// <value>54034.</value>
        public static int CylindricalEqualAreaWorld
        {
            get
            {
                return 54034;
            }
        }

        /// <summary>
        /// Gets the supported WKID number for WGS_84_Web_Mercator_Auxiliary_Sphere.
        /// </summary>
        /// <value>102100.</value>
        public static int WebMercatorAuxiliarySphere
        {
            get
            {
                return 102100;
            }
        }

        /// <summary>
        /// Gets the supported WKID number for WGS_84_Web_Mercator.
        /// </summary>
        /// <value>102113.</value>
        public static int WebMercator
        {
            get
            {
                return 102113;
            }
        }

        /// <summary>
        /// Gets the supported WKID number for GCS WGS_1984.
        /// </summary>
        /// <value>4326.</value>
        public static int Geographic
        {
            get
            {
                return 4326;
            }
        }

        /// <summary>
        /// Gets the supported WKID number for EPSG Web_Mercator.
        /// </summary>
        /// <value>3857.</value>
        public static int EpsgWebMercator
        {
            get
            {
                return 3857;
            }
        }

        /// <summary>
        /// Gets the supported WKID number for Google_Maps_Mercator.
        /// </summary>
        /// <value>900913.</value>
        public static int GoogleWebMercator
        {
            get
            {
                return 900913;
            }
        }
    }
}
