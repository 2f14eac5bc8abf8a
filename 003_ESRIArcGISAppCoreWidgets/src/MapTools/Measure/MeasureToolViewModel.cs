using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Measure
{
    /// <summary>
    /// The measure tool on the map toolbar: starting it shows the measure toolbar in place of the
    /// map's toolbar.
    /// </summary>
    internal class MeasureToolViewModel : MapToolViewModel
    {
        public MeasureToolViewModel(MapWidgetViewModel mapWidget, MeasureTool tool)
            : base(mapWidget, tool)
        {
        }

        public void StartMeasure()
        {
            MapWidget.Toolbar = new MeasureToolbarViewModel(MapWidget);
        }
    }
}
