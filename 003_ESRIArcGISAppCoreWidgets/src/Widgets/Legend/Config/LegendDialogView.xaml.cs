using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Legend.Config
{
    /// <summary>
    /// Interaction logic for LegendDialogView.xaml
    /// </summary>
    internal partial class LegendDialogView
    {
        public LegendDialogView()
        {
            InitializeComponent();
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            ((LegendDialogViewModel)DataContext).ShowHelp();
        }
    }
}
