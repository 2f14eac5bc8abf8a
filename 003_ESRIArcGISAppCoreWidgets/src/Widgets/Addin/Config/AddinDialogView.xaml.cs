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
        /// Loads the XAML layout: the caption and choices, a tab hosting the add-in's settings page, and the
        /// feature actions.
        /// </summary>
        public AddinDialogView()
        {
            InitializeComponent();
        }
    }
}
