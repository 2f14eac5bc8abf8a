/*
 * Code-behind that only builds the OAuth sign-in view's XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.SignIn
{
    public partial class OAuthSignInView
    {
        public OAuthSignInView()
        {
            InitializeComponent();
        }
    }
}
