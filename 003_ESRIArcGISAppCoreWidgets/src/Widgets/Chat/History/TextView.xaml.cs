using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History
{
    /// <summary>
    /// Interaction logic for TextView.xaml
    /// </summary>
    internal partial class TextView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout; this must run before the controls are used.
        /// </summary>
        public TextView()
        {
            InitializeComponent();
        }
    }
}
