using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal partial class ChatWidgetView : UserControl
    {
        /// <summary>
        /// Shows the widget's active screen: sign-in first, then the conversation tabs.
        /// </summary>
        public ChatWidgetView()
        {
            InitializeComponent();
        }
    }
}
