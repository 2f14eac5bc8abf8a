/*
 * Code-behind for a WPF sign-in window that passes its PasswordBox control to the view model
 * whenever the password changes.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Dialogs
{
    partial class NetworkSignInDialogView : System.Windows.Window
    {
        public NetworkSignInDialogView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// DataContext must already be a NetworkSignInDialogViewModel, or this cast throws.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((NetworkSignInDialogViewModel)DataContext).PasswordChanged(PasswordBox);
        }
    }
}
