/*
 * Code-behind that forwards password edits and button clicks to the view model held in
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.SignIn
{
  public partial class TokenSignInView
  {
    public TokenSignInView()
    {
      InitializeComponent();
    }

    private TokenSignInViewModel ViewModel
    {
      // Null when DataContext is unset or of another type.
      get { return DataContext as TokenSignInViewModel; }
    }

    private void passwordBox1_PasswordChanged(object sender, RoutedEventArgs e)
    {
      // The box itself is passed, as WPF's PasswordBox.Password cannot be data-bound.
      ViewModel.PasswordChanged(passwordBox1);
    }

    private void SignInButton_Click(object sender, RoutedEventArgs e)
    {
      ViewModel.SignIn(passwordBox1);
    }

    private void ForgotPasswordButton_Click(object sender, RoutedEventArgs e)
    {
      ViewModel.ForgotPassword();
    }
  }
}
