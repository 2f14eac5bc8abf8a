using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal partial class MessagingView : UserControl
    {
        /// <summary>
        /// Formatting buttons reach the entry box through editing commands, without code here.
        /// </summary>
        public MessagingView()
        {
            InitializeComponent();
        }
    }
}
