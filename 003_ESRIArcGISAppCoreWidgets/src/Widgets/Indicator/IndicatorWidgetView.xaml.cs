namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Indicator
{
    /// <summary>
    /// Interaction logic for IndicatorWidgetView.xaml: the state's icon in its colour, the value
    /// and the display name.
    /// </summary>
    internal partial class IndicatorWidgetView
    {
        public IndicatorWidgetView()
        {
            InitializeComponent();
        }
    }
}
