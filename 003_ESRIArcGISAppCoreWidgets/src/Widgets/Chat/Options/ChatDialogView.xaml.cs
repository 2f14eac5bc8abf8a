using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.Options
{
    /// <summary>
    /// Interaction logic for ChatDialogView.xaml
    /// </summary>
    internal partial class ChatDialogView : Window
    {
        /// <summary>
        /// The window has no code-behind logic, so its content and behaviour come from the XAML and
        /// its bindings.
        /// </summary>
        public ChatDialogView()
        {
            // Loads the XAML for this control and wires its named elements.
            InitializeComponent();
        }
    }
}
