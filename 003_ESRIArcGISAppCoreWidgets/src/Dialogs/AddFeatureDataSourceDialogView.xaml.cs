/*
 * Forwards the validate button's click to ValidateUrl on the AddFeatureDataSourceDialogViewModel
 * in DataContext, which does the actual checking.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Interaction logic for AddFeatureDataSourceDialogView.xaml
    /// </summary>
    internal partial class AddFeatureDataSourceDialogView
    {
        public AddFeatureDataSourceDialogView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast throws InvalidCastException if DataContext holds another type, and a null
        /// DataContext fails with NullReferenceException.
        /// </summary>
        private void ValidateUrl_Click(object sender, RoutedEventArgs e)
        {
            ((AddFeatureDataSourceDialogViewModel)DataContext).ValidateUrl();
        }
    }
}
