using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    internal partial class MainView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout; this must run before the controls are used.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }
    }
}
