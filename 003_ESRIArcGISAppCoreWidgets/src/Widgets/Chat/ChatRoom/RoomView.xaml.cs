/*
 * Room tab control; its code only loads the XAML layout.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom
{
    internal partial class RoomView : UserControl
    {
        public RoomView()
        {
            InitializeComponent();
        }
    }
}
