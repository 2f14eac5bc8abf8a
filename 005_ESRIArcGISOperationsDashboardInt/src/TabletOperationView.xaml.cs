namespace ESRI.ArcGIS.OperationsDashboard.Internal {
    /// <summary>
    /// A tablet view: the background map with the row of panels over it.
    /// </summary>
    internal partial class TabletOperationView : System.Windows.Controls.UserControl {
        public TabletOperationView() {
            InitializeComponent();
            DataContextChanged += (s, e) => {
                var operation = DataContext as OperationViewModel;
                if (operation != null)
                    operation.SetPrintElement(LayoutRoot);
            };
        }
    }
}
