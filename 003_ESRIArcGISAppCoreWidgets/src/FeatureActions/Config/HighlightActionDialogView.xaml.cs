/*
 * Code-behind for a WPF dialog window whose constructor only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Config
{
    /// <summary>
    /// Interaction logic for HighlightActionDialogView.xaml
    /// </summary>
    internal partial class HighlightActionDialogView : Window
    {
        public HighlightActionDialogView()
        {
            InitializeComponent();
        }
    }
}
