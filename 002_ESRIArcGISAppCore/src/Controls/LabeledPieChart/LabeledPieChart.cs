using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Controls.LabeledPieChart
{
    // A pie chart that labels its slices; its look comes from its style in the theme.
    public class LabeledPieChart : Control
    {
        public LabeledPieChart()
        {
            DefaultStyleKey = typeof(LabeledPieChart);
        }
    }
}
