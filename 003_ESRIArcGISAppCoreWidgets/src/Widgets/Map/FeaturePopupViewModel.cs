/*
 * Shows one feature at a time from the widget's popup result, which is captured at construction.
 * Activate subscribes to the result's changes and shows its first feature; Deactivate must follow
 * to unsubscribe. Close clears the widget's popup result, and so does a result that empties while
 * it is still the widget's.
 */
using System.Collections.Specialized;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    /// <summary>
    /// The map popup: shows one feature of the map's popup result at a time, and closes when the
    /// result has no feature left.
    /// </summary>
    internal class FeaturePopupViewModel : ViewModel, IScreen
    {
        private readonly MapWidgetViewModel _mapWidget;
        private readonly FeaturePopupResult _result;
        private Graphic _current;

        public FeaturePopupViewModel(MapWidgetViewModel mapWidget)
        {
            _mapWidget = mapWidget;
            _result = mapWidget.FeaturePopupResult;
        }

        public Graphic Current
        {
            get { return _current; }
            private set { SetProperty(ref _current, value, "Current"); }
        }

        public void Activate()
        {
            _result.CollectionChanged += Result_CollectionChanged;
            Current = _result.FirstOrDefault();
        }

        public void Deactivate()
        {
            _result.CollectionChanged -= Result_CollectionChanged;
        }

        public void Close()
        {
            _mapWidget.FeaturePopupResult = null;
        }

        private void Result_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The shown feature stays while it is still in the result; otherwise the first
            // remaining feature, or null, replaces it.
            if (Current != null && _result.Contains(Current))
                return;
            Current = _result.FirstOrDefault();
            // Skipped when the widget already holds another result, so a newer popup is not
            // cleared.
            if (Current == null && _mapWidget.FeaturePopupResult == _result)
                _mapWidget.FeaturePopupResult = null;
        }
    }
}
