using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    /// <summary>
    /// View model of the backstage New panel: starts an empty view for desktop or tablet.
    /// </summary>
    internal class NewPanelViewModel : ViewModel
    {
        public void CreateOperationView(bool tablet)
        {
            var main = MainViewModel.Instance;
            if (!main.SaveCurrentOperationView())
                return;
            main.Operation = tablet ? (OperationViewModel)new TabletOperationViewModel() : new DesktopOperationViewModel();
            main.ShowOperation();
        }
    }
}
