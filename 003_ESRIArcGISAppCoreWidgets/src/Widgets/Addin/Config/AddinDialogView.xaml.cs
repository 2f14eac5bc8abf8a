using ESRI.ArcGIS.AppCore.Widgets.Addins;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Addin.Config
{
    /// <summary>
    /// Interaction logic for AddinDialogView.xaml
    /// </summary>
    partial class AddinDialogView : Window
    {
        /// <summary>
        /// Only loads the XAML layout: one tab hosting a web control.
        /// </summary>
        public AddinDialogView()
        {
            InitializeComponent();
        }
    }
}
