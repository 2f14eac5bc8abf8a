/*
 * Hands each sign-in action to the SignInViewModel set as DataContext. On load the view model may
 * fill the password box, and sign-in passes it the box itself. The casts fail if DataContext holds
 * any other type.
 */
using System.Windows.Controls;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Interaction logic for SignInView.xaml
    /// </summary>
    internal partial class SignInView : UserControl
    {
        public SignInView()
        {
            InitializeComponent();
        }

        // A password remembered for the server fills the box.
        private void SignInView_Loaded(object sender, RoutedEventArgs e)
        {
            ((SignInViewModel)DataContext).SetPassword(passwordBox);
        }

        /// <summary>
        /// The PasswordBox control is passed rather than a string, so reading the password is left
        /// to the view model.
        /// </summary>
        private void SignInButton_Click(object sender, RoutedEventArgs e)
        {
            ((SignInViewModel)DataContext).SignIn(passwordBox);
        }

        private void ConnectionButton_Click(object sender, RoutedEventArgs e)
        {
            ((SignInViewModel)DataContext).Connection();
        }
    }
}
