using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    /// <summary>
    /// View model of the backstage New panel.
    /// </summary>
    internal class NewPanelViewModel : ViewModel
    {
    }
}
