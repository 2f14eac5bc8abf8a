/*
 * Code-behind for the description widget's view; it only loads the XAML.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Description
{
    /// <summary>
    /// Interaction logic for DescriptionWidgetView.xaml
    /// </summary>
    internal partial class DescriptionWidgetView
    {
        public DescriptionWidgetView()
        {
            InitializeComponent();
        }
    }
}
