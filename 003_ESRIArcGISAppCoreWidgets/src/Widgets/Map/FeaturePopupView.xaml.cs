/*
 * Code-behind of the map popup's view: loads its XAML and passes the close button's click to the
 * popup view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    /// <summary>
    /// Interaction logic for FeaturePopupView.xaml
    /// </summary>
    internal partial class FeaturePopupView : UserControl
    {
        public FeaturePopupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closing clears the widget's popup result instead of hiding this view itself.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            ((FeaturePopupViewModel)DataContext).Close();
        }
    }
}
