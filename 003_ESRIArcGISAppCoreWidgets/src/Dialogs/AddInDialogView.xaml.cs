/*
 * Forwards the Add and Remove button clicks to the AddInDialogViewModel in DataContext, which
 * holds the list and does the work. The cast needs DataContext set to that type before a click.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Interaction logic for AddInDialogView.xaml
    /// </summary>
    internal partial class AddInDialogView
    {
        public AddInDialogView()
        {
            InitializeComponent();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            ((AddInDialogViewModel)DataContext).Add();
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            ((AddInDialogViewModel)DataContext).Remove();
        }
    }
}
