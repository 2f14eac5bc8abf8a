/*
 * Code-behind for the room system text view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History
{
    /// <summary>
    /// Interaction logic for RoomSystemTextView.xaml
    /// </summary>
    internal partial class RoomSystemTextView : UserControl
    {
        public RoomSystemTextView()
        {
            InitializeComponent();
        }
    }
}
