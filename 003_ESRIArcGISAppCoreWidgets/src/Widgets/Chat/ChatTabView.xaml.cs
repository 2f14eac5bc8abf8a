/*
 * Chat tab control whose add-contact and options buttons call AddContact and ShowOptions on the
 * ChatTabViewModel it expects as DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal partial class ChatTabView : UserControl
    {
        public ChatTabView()
        {
            InitializeComponent();
        }

        private void AddContactButton_Click(object sender, RoutedEventArgs e)
        {
            ((ChatTabViewModel)DataContext).AddContact();
        }

        private void OptionsButton_Click(object sender, RoutedEventArgs e)
        {
            ((ChatTabViewModel)DataContext).ShowOptions();
        }
    }
}
