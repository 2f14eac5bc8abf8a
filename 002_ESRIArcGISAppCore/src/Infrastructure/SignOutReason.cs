/*
 * Lists why a sign-out happens; Default is the only value.
 */
namespace ESRI.ArcGIS.AppCore.Infrastructure
{
    public enum SignOutReason
    {
        Default
    }
}
