namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.BarChart.Config
{
    /// <summary>
    /// Interaction logic for BarChartDialogView.xaml
    /// </summary>
    internal partial class BarChartDialogView
    {
        public BarChartDialogView()
        {
            InitializeComponent();
        }
    }
}
