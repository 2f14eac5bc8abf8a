/*
 * Lists six coordinate notations; LatLong is zero, so it is the default.
 */
namespace ESRI.ArcGIS.AppCore.Infrastructure.Webmap.Models
{
    public enum CoordinateNotationType
    {
        LatLong,
        GARS,
        GEOREF,
        UTM,
        USNG,
        MGRS
    }
}
