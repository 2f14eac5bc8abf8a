namespace ESRI.ArcGIS.AppCore.Dialogs
{
    partial class ServiceSignInDialogView : System.Windows.Window
    {
        /// <summary>
        /// Same as the network dialog: named fields stay null until InitializeComponent builds the
        /// XAML tree.
        /// </summary>
        public ServiceSignInDialogView()
        {
            this.InitializeComponent();
        }
    }
}
