/*
 * Code-behind for the add-in widget toolbar: it loads its XAML and forwards the cancel button's
 * click to the view model's Cancel.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Addin
{
    internal partial class AddinWidgetToolbarView : UserControl
    {
        public AddinWidgetToolbarView()
        {
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ((AddinWidgetToolbarViewModel)DataContext).Cancel();
        }
    }
}
