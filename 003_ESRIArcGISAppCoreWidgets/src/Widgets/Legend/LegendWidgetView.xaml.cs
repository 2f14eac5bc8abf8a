namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Legend
{
    /// <summary>
    /// Interaction logic for LegendWidgetView.xaml: the followed map and the layers it shows in
    /// its legend.
    /// </summary>
    internal partial class LegendWidgetView
    {
        public LegendWidgetView()
        {
            InitializeComponent();
        }
    }
}
