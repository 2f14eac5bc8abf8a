/*
 * Code-behind for a WPF user control whose layout is defined in the paired XAML markup.
 */
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.PieChart
{
    /// <summary>
    /// Interaction logic for PieChartWidgetView.xaml
    /// </summary>
    public partial class PieChartWidgetView : UserControl
    {
        public PieChartWidgetView()
        {
            // Loads the XAML content; named elements from the markup stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
