using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ESRI.ArcGIS.AppCore.Widgets.ContentBrowser
{
    internal partial class ItemDetailsDialogView : Window
    {

        //******************************************************************
        // Constructor
        //******************************************************************
        public ItemDetailsDialogView()
        {
            // InitializeComponent loads the XAML markup and assigns named elements such as
            // DoneButton and LayoutRoot; any access to them before this call finds null fields.
            this.InitializeComponent();
        }

        // Done closes the dialog through the view model, as an OK button would.
        private void DoneButton_Click(object sender, RoutedEventArgs e)
        {
            ((ItemDetailsDialogViewModel)DataContext).Ok();
        }


    } // class ItemDetailsDialogView
} // namespace ContentBrowser
