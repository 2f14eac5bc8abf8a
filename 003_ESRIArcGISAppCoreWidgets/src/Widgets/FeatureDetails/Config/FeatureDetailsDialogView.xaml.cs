using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.FeatureDetails.Config
{
    /// <summary>
    /// Interaction logic for FeatureDetailsDialogView.xaml
    /// </summary>
    internal partial class FeatureDetailsDialogView
    {
        public FeatureDetailsDialogView()
        {
            InitializeComponent();
        }

        private TitleAndDescriptionViewModel TitleAndDescription
        {
            get { return ((FeatureDetailsDialogViewModel)DataContext).TitleAndDescription; }
        }

        private void ShowAllFields_Click(object sender, RoutedEventArgs e)
        {
            if (TitleAndDescription != null)
                TitleAndDescription.ShowAllFields();
        }

        private void HideAllFields_Click(object sender, RoutedEventArgs e)
        {
            if (TitleAndDescription != null)
                TitleAndDescription.HideAllFields();
        }

        // Picking a field puts its placeholder into the title.
        private void InjectField_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var field = InjectFieldBox.SelectedItem as FieldInfoViewModel;
            if (field == null || TitleAndDescription == null)
                return;
            TitleAndDescription.InjectField(field);
            InjectFieldBox.SelectedItem = null;
        }
    }
}
