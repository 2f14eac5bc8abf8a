using System;

namespace ESRI.ArcGIS.AppCore.Widgets.Addins
{
    /// <summary>
    /// Marks a member an add-in may call only when it uses data from the view.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal class AccessDataAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a member an add-in may call only when it accesses portal services.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal class AccessPortalServicesAttribute : Attribute
    {
    }
}
