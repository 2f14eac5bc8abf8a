/*
 * Lists measurement kinds; None is zero, so it is the default.
 */
namespace ESRI.ArcGIS.AppCore.Mapping.MapTools.Measure
{
    public enum MeasureType
    {
        None,
        Point,
        Distance,
        Area
    }
}
