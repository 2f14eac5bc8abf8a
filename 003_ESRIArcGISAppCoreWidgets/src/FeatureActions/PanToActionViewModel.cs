/*
 * Pans the map widget that shows the data source so the given features come into view: their
 * geometry extents are unioned into one envelope, enlarged by a factor of 1.1 when there are
 * several features, and passed to the map's PanTo, which moves the view without a requested change
 * of scale.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions {
    internal class PanToActionViewModel : FeatureActionViewModel {
        public PanToActionViewModel(PanToAction action)
            :base(action) {
        }

        public override bool CanExecute(DataSource dataSource, IList<Graphic> features) {
            return MapWidgetViewModel.Find(dataSource) != null;
        }

        public override void Execute(DataSource dataSource, IList<Graphic> features) {
            var mapWidget = MapWidgetViewModel.Find(dataSource);
            if (mapWidget == null)
                return;

            // Starts null so the first feature's extent seeds the union.
            Envelope extent = null;
            foreach (var feature in features) {
                if (extent == null)
                    extent = feature.Geometry.Extent;
                else
                    extent = extent.Union(feature.Geometry.Extent);
            }
            if (features.Count > 1)
                extent = extent.Expand(1.1);

            mapWidget.Map.PanTo(extent);
        }
    }
}
