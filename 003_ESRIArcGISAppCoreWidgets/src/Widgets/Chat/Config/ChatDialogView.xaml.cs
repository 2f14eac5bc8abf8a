/*
 * Window for the chat widget's settings; its click-action configure button forwards to
 * ChatDialogViewModel, which must be the DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.Config
{
    /// <summary>
    /// Interaction logic for ChatDialogView.xaml
    /// </summary>
    internal partial class ChatDialogView : Window
    {
        public ChatDialogView()
        {
            InitializeComponent();
        }

        private void ConfigureClickFeatureAction_Click(object sender, RoutedEventArgs e)
        {
            ((ChatDialogViewModel)DataContext).ConfigureClickFeatureAction();
        }
    }
}
