using System.Windows.Controls;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Interaction logic for SignInView.xaml
    /// </summary>
    internal partial class SignInView : UserControl
    {
        /// <summary>
        /// The panel has no logic here, so the server and password fields come from the XAML.
        /// </summary>
        public SignInView()
        {
            InitializeComponent();
        }
    }
}
