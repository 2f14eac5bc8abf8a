using System;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    /// <summary>
    /// View model of the backstage New panel: starts an empty desktop or tablet view.
    /// </summary>
    internal class NewPanelViewModel : ViewModel
    {
        public void CreateDesktopView()
        {
            Create(() => new DesktopOperationViewModel());
        }

        public void CreateTabletView()
        {
            Create(() => new TabletOperationViewModel());
        }

        /// <summary>
        /// The open view is offered for saving first; cancelling keeps it open. The new view is
        /// made only then, since making one makes it the widgets' current view (Instance).
        /// </summary>
        private static void Create(Func<OperationViewModel> create)
        {
            var main = MainViewModel.Instance;
            if (!main.SaveCurrentOperationView())
                return;
            main.Operation = create();
            main.ShowOperation();
        }
    }
}
