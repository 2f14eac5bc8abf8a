/*
 * Turns the send and cancel button clicks into calls on the ChatGraphicToolbarViewModel set as
 * DataContext. The direct casts fail if DataContext holds another type.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.Toolbars
{
    /// <summary>
    /// Interaction logic for ChatGraphicToolbarView.xaml
    /// </summary>
    internal partial class ChatGraphicToolbarView : UserControl
    {
        public ChatGraphicToolbarView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The control keeps no state of its own, so the view model does all sending and
        /// cancelling.
        /// </summary>
        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            ((ChatGraphicToolbarViewModel)DataContext).SendGraphics();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ((ChatGraphicToolbarViewModel)DataContext).Cancel();
        }
    }
}
