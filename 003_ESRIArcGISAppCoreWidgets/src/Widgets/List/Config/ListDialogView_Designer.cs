#pragma warning disable 1591

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.List.Config {
    
    
    /// <summary>
    /// ListDialogView
    /// </summary>
    internal partial class ListDialogView : System.Windows.Window {

        /// <summary>
        /// Builds the dialog from ListDialogView.xaml; controls are reachable only after
        /// InitializeComponent runs.
        /// </summary>
        public ListDialogView() {
            InitializeComponent();
        }
    }
}

#pragma warning restore 1591
