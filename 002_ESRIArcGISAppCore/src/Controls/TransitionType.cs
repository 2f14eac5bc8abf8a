/*
 * Choice of transition: none, or a slide to the left or right.
 */
namespace ESRI.ArcGIS.AppCore.Controls
{
    public enum TransitionType
    {
        None,
        SlideLeft,
        SlideRight
    }
}
