using System.Windows.Controls.DataVisualization.Charting;

namespace ESRI.ArcGIS.AppCore.Controls.LabeledPieChart
{
    // A chart of pie series that labels its slices.
    public class LabeledPieChart : Chart
    {
    }
}
