/*
 * Its button starts a measurement through StartMeasure on the MeasureToolViewModel in DataContext.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Measure
{
    using System.Windows;
    using System.Windows.Controls;

    internal partial class MeasureToolView : UserControl
    {
        public MeasureToolView()
        {
            InitializeComponent();
        }

        private void Measure_Click(object sender, RoutedEventArgs e)
        {
            ((MeasureToolViewModel)DataContext).StartMeasure();
        }
    }
}
