using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Description.Config
{
    /// <summary>
    /// Interaction logic for DescriptionDialogView.xaml
    /// </summary>
    internal partial class DescriptionDialogView
    {
        /// <summary>
        /// Code-behind only loads the XAML; the caption box binds to Caption.
        /// </summary>
        public DescriptionDialogView()
        {
            InitializeComponent();
        }
    }
}
