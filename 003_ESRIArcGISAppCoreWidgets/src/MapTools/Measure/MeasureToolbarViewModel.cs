using ESRI.ArcGIS.AppCore.Mapping;
using ESRI.ArcGIS.AppCore.Mapping.MapTools.Measure;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Measure
{
    /// <summary>
    /// Measuring on a map widget: while active, the measured shape is drawn on a feedback layer
    /// on top of the map; closing gives the map its own toolbar back.
    /// </summary>
    internal class MeasureToolbarViewModel : MeasureViewModel
    {
        private const string FeedbackLayerId = "MeasureFeedbackLayer";

        public MeasureToolbarViewModel(MapWidgetViewModel mapWidget)
            : base(mapWidget)
        {
            MapWidget = mapWidget;
        }

        public MapWidgetViewModel MapWidget { get; private set; }

        public override void Activate()
        {
            GraphicsLayer = MappingUtils.CreateFeedbackLayer(MapWidget.Map, FeedbackLayerId);
            base.Activate();
        }

        public override void Deactivate()
        {
            base.Deactivate();
            MapWidget.Map.Layers.Remove(GraphicsLayer);
        }

        public void Close()
        {
            MapWidget.Toolbar = null;
        }
    }
}
