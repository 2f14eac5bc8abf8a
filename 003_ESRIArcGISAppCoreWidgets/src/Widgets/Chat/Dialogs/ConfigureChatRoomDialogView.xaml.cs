/*
 * Code-behind for the chat-room configuration dialog window; it only loads its XAML.
 */
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.Dialogs
{
    /// <summary>
    /// Interaction logic for ConfigureChatRoomDialogView.xaml
    /// </summary>
    internal partial class ConfigureChatRoomDialogView : Window
    {
        public ConfigureChatRoomDialogView()
        {
            InitializeComponent();
        }
    }
}
