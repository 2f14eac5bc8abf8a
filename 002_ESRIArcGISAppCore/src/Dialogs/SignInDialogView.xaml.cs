namespace ESRI.ArcGIS.AppCore.Dialogs {
    using ESRI.ArcGIS.AppCore.Controls;

    /// <summary>
    /// SignInDialogView
    /// </summary>
    internal partial class SignInDialogView : ChromeWindow {

        /// <summary>
        /// Builds the XAML-declared EnterUrlGrid and hintText; they stay null until
        /// InitializeComponent runs.
        /// </summary>
        public SignInDialogView() {
            InitializeComponent();
        }
    }
}
