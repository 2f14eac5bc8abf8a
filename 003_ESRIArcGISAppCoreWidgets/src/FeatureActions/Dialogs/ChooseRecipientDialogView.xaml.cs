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
    }
}
