using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal partial class ChatTabView : UserControl
    {
        public ChatTabView()
        {
            InitializeComponent();
        }
    }
}
