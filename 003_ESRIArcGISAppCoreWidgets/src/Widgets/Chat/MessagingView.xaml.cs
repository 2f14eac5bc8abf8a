using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal partial class MessagingView : UserControl
    {
        /// <summary>
        /// The buttons call the messaging view model; the formatting buttons through it, so a box
        /// shown again (the tab selected again) gets the same style on load.
        /// </summary>
        public MessagingView()
        {
            InitializeComponent();
        }

        private MessagingViewModel Messaging
        {
            get { return (MessagingViewModel)DataContext; }
        }

        // The saved text style on the first load, the toggled one on later loads.
        private void MessagingView_Loaded(object sender, RoutedEventArgs e)
        {
            Messaging.SetDefaultTextProperties(EnteredMessageTextBox);
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            Messaging.SendMessage(EnteredMessageTextBox.PlainText);
        }

        private void BoldButton_Click(object sender, RoutedEventArgs e)
        {
            Messaging.OnBold(EnteredMessageTextBox);
        }

        private void ItalicButton_Click(object sender, RoutedEventArgs e)
        {
            Messaging.OnItalic(EnteredMessageTextBox);
        }

        private void UnderlineButton_Click(object sender, RoutedEventArgs e)
        {
            Messaging.OnUnderline(EnteredMessageTextBox);
        }

        private void SendMapExtentButton_Click(object sender, RoutedEventArgs e)
        {
            Messaging.SendMapExtent();
        }

        private void CreateGraphicButton_Click(object sender, RoutedEventArgs e)
        {
            Messaging.StartCreateGraphic();
        }

        private void InviteButton_Click(object sender, RoutedEventArgs e)
        {
            Messaging.InviteUserToRoom();
        }

        private void ConfigureRoomButton_Click(object sender, RoutedEventArgs e)
        {
            Messaging.ConfigureRoom();
        }

        private void LeaveButton_Click(object sender, RoutedEventArgs e)
        {
            Messaging.LeaveRoom();
        }
    }
}
