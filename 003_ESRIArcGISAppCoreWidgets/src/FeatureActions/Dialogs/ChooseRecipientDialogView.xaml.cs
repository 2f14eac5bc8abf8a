using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Dialogs
{
    /// <summary>
    /// Interaction logic for ChooseRecipientDialogView.xaml
    /// </summary>
    internal partial class ChooseRecipientDialogView : Window
    {
        /// <summary>
        /// Builds the dialog from its XAML layout.
        /// </summary>
        public ChooseRecipientDialogView()
        {
            InitializeComponent();
        }

        // A double-click on a recipient sends to it, as OK does.
        private void Recipients_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var viewModel = (ChooseRecipientDialogViewModel)DataContext;
            if (viewModel.CanOk)
                viewModel.Send();
        }
    }
}
