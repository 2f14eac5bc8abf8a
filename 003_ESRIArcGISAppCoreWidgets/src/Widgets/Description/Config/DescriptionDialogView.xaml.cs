using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Description.Config
{
    /// <summary>
    /// Interaction logic for DescriptionDialogView.xaml
    /// </summary>
    internal partial class DescriptionDialogView
    {
        /// <summary>
        /// Loads the XAML; the caption and description boxes bind to Caption and Description.
        /// </summary>
        public DescriptionDialogView()
        {
            InitializeComponent();
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            ((DescriptionDialogViewModel)DataContext).ShowHelp();
        }
    }
}
