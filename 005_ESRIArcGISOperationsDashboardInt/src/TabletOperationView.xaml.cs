using System.ComponentModel;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.OperationsDashboard.Internal.Controls;

namespace ESRI.ArcGIS.OperationsDashboard.Internal {
    /// <summary>
    /// A tablet view: the background map with the row of panels over it. The map keeps its view
    /// (see SplitContainer.ViewOf) when this view is built again.
    /// </summary>
    internal partial class TabletOperationView : System.Windows.Controls.UserControl {
        private TabletOperationViewModel _operation;

        public TabletOperationView() {
            InitializeComponent();
            DataContextChanged += (s, e) => {
                var operation = DataContext as OperationViewModel;
                if (operation != null)
                    operation.SetPrintElement(LayoutRoot);
            };
            Loaded += (s, e) => {
                _operation = DataContext as TabletOperationViewModel;
                if (_operation != null)
                    _operation.PropertyChanged += Operation_PropertyChanged;
                ShowMap();
            };
            Unloaded += (s, e) => {
                if (_operation != null)
                    _operation.PropertyChanged -= Operation_PropertyChanged;
                _operation = null;
            };
        }

        private void Operation_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyNameIs(() => _operation.MapWidgetContainer))
                ShowMap();
        }

        private void ShowMap() {
            MapHost.Content = _operation == null ? null : SplitContainer.ViewOf(_operation.MapWidgetContainer);
        }
    }
}
