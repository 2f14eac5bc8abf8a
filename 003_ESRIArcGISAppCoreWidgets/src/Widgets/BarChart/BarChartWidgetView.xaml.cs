namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.BarChart
{
    /// <summary>
    /// Interaction logic for BarChartWidgetView.xaml
    /// </summary>
    internal partial class BarChartWidgetView
    {
        public BarChartWidgetView()
        {
            InitializeComponent();
        }
    }
}
