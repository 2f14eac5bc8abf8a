/*
 * Code-behind for a WPF dialog whose DataContext must be a ListDialogViewModel: picking a field
 * appends it to the item title, and a button delegates feature-action setup to the view model.
 */
#pragma warning disable 1591

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.List.Config {
    
    
    /// <summary>
    /// ListDialogView
    /// </summary>
    internal partial class ListDialogView : System.Windows.Window {

        public ListDialogView() {
            InitializeComponent();
        }

        // A picked field goes into the title as its {placeholder}.
        private void FeatureTitleField_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            var list = (System.Windows.Controls.ListBox)sender;
            var field = list.SelectedItem as ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.FieldViewModel;
            // Clearing the selection below re-enters this handler with null; otherwise a field
            // named Owner turns "Lot " into "Lot {Owner}".
            if (field == null)
                return;
            ((ListDialogViewModel)DataContext).ItemTitle += "{" + field.Name + "}";
            // Deselecting lets the same field be picked again.
            list.SelectedItem = null;
            FeatureTitleFieldInjectorToggleButton.IsChecked = false;
        }

        private void ConfigureDoubleClickFeatureAction_Click(object sender, System.Windows.RoutedEventArgs e) {
            ((ListDialogViewModel)DataContext).ConfigureDoubleClickFeatureAction();
        }
    }
}

#pragma warning restore 1591
