using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.SignIn
{
  public partial class TokenSignInView
  {
    /// <summary>
    /// Markup supplies UsernameTextBox and passwordBox1; InitializeComponent must run before they
    /// exist.
    /// </summary>
    public TokenSignInView()
    {
      InitializeComponent();
    }
  }
}
