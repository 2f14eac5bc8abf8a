using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal partial class MessagingView : UserControl
    {
        /// <summary>
        /// The buttons call the messaging view model; the formatting buttons through it, so the
        /// style is kept for the next message.
        /// </summary>
        public MessagingView()
        {
            InitializeComponent();
        }

        private MessagingViewModel Messaging
        {
            get { return (MessagingViewModel)DataContext; }
        }

        private void MessagingView_Loaded(object sender, RoutedEventArgs e)
        {
            Messaging.SetDefaultTextProperties(EnteredMessageTextBox);
        }

        // The box is cleared by the send; the text style is then set on it again.
        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            Messaging.SendMessage(EnteredMessageTextBox.PlainText);
            Messaging.SetDefaultTextProperties(EnteredMessageTextBox);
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
    }
}
