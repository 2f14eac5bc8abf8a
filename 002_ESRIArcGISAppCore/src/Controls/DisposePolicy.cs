namespace ESRI.ArcGIS.AppCore.Controls
{
    // When a WebControl disposes its browser.
    public enum DisposePolicy
    {
        Unloaded,
        WindowClosed,
        UnloadedOrWindowClosed,
        OnDeactivate,
        Terminated
    }
}
