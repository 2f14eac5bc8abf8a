using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions
{
    /// <summary>
    /// Toolbar shown while the map follows a feature: resume or suspend centring, or stop
    /// following and go back to the map's own toolbar.
    /// </summary>
    internal class FollowFeatureToolbarViewModel : ViewModel, IScreen
    {
        public FollowFeatureToolbarViewModel(MapWidgetViewModel mapWidget)
        {
            MapWidget = mapWidget;
        }

        public MapWidgetViewModel MapWidget { get; private set; }

        public void Activate()
        {
        }

        public void Deactivate()
        {
        }

        public void Resume()
        {
            MapWidget.ResumeFollowingFeature();
        }

        public void Suspend()
        {
            MapWidget.SuspendFollowingFeature();
        }

        public void Stop()
        {
            MapWidget.StopFollowingFeature();
            MapWidget.Toolbar = null;
        }
    }
}
