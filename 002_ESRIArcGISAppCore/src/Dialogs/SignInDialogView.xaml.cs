/*
 * Code-behind for a sign-in dialog window: each button click handler passes straight to a matching
 * method on the view model held in the window's DataContext, so the dialog's logic lives there.
 */
namespace ESRI.ArcGIS.AppCore.Dialogs {
    using System.Windows;
    using ESRI.ArcGIS.AppCore.Controls;

    /// <summary>
    /// SignInDialogView
    /// </summary>
    internal partial class SignInDialogView : ChromeWindow {

        public SignInDialogView() {
            InitializeComponent();
        }

        /// <summary>
        /// Read again on each access, so it follows DataContext changes; the as cast yields null
        /// when DataContext is not a SignInDialogViewModel.
        /// </summary>
        private SignInDialogViewModel ViewModel {
            get { return DataContext as SignInDialogViewModel; }
        }

        private void ValidateButton_Click(object sender, RoutedEventArgs e) {
            ViewModel.ValidatePortal();
        }

        private void TryItNowButton_Click(object sender, RoutedEventArgs e) {
            ViewModel.TryItNow();
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e) {
            ViewModel.ShowHelp();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e) {
            ViewModel.BackToOrgUrl();
        }
    }
}
