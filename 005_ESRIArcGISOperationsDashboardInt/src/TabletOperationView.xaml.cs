using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.OperationsDashboard.Internal {
    /// <summary>
    /// A tablet view: the background map with the row of panels over it. The map keeps its view
    /// (see ViewLocatorConverter.ViewOf) when this view is built again.
    /// </summary>
    internal partial class TabletOperationView : System.Windows.Controls.UserControl {
        private TabletOperationViewModel _operation;

        public TabletOperationView() {
            InitializeComponent();
            OperationViewModel.Follow<TabletOperationViewModel>(this, LayoutRoot, e => e.PropertyNameIs(() => _operation.MapWidgetContainer), operation => {
                _operation = operation;
                ShowMap();
            });
        }

        private void ShowMap() {
            MapHost.Content = _operation == null ? null : ViewLocatorConverter.ViewOf(_operation.MapWidgetContainer);
        }
    }
}
