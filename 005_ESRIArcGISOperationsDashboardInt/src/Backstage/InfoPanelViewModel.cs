using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    /// <summary>
    /// View model of the backstage Info panel, which shows the open operation view.
    /// </summary>
    internal class InfoPanelViewModel : ViewModel
    {
        public InfoPanelViewModel()
        {
            Operation = MainViewModel.Instance.Operation;
        }

        public OperationViewModel Operation { get; private set; }
    }
}
