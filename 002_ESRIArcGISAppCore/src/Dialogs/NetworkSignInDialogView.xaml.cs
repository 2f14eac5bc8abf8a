namespace ESRI.ArcGIS.AppCore.Dialogs
{
    partial class NetworkSignInDialogView : System.Windows.Window
    {
        /// <summary>
        /// Loads the XAML layout; UsernameTextBox and PasswordBox exist only after
        /// InitializeComponent runs.
        /// </summary>
        public NetworkSignInDialogView()
        {
            this.InitializeComponent();
        }
    }
}
