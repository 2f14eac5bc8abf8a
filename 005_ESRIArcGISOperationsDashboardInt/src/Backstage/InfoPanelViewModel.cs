using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    /// <summary>
    /// View model of the backstage Info panel.
    /// </summary>
    internal class InfoPanelViewModel : ViewModel
    {
    }
}
