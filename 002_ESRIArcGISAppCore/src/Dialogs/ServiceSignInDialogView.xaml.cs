/*
 * Code-behind for a WPF sign-in window that hands its PasswordBox control to the view model on
 * each password change and when the sign-in button is clicked.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Dialogs
{
    partial class ServiceSignInDialogView : System.Windows.Window
    {
        public ServiceSignInDialogView()
        {
            this.InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ServiceSignInDialogViewModel)DataContext).PasswordChanged(PasswordBox);
        }

        /// <summary>
        /// The control is passed rather than a string; DataContext must be a
        /// ServiceSignInDialogViewModel, or the cast throws.
        /// </summary>
        private void SignInButton_Click(object sender, RoutedEventArgs e)
        {
            ((ServiceSignInDialogViewModel)DataContext).SignIn(PasswordBox);
        }
    }
}
