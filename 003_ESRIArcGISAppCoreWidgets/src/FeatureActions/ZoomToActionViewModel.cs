/*
 * Zooms the map widget showing the data source to the combined extent of the given features,
 * skipping features without geometry and doing nothing when none has one. ZoomTo pads that extent
 * before handing it to the map widget.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions {
    internal class ZoomToActionViewModel : FeatureActionViewModel {
        public ZoomToActionViewModel(ZoomToAction action)
            : base(action) {
        }

        public override bool CanExecute(DataSource dataSource, IList<Graphic> features) {
            return MapWidgetViewModel.Find(dataSource) != null;
        }

        public override void Execute(DataSource dataSource, IList<Graphic> features) {
            Envelope extent = null;
            foreach (var feature in features) {
                if (feature.Geometry == null)
                    continue;
                if (extent == null)
                    extent = feature.Geometry.Extent;
                else
                    extent = extent.Union(feature.Geometry.Extent);
            }
            if (extent == null)
                return;
            var mapWidget = MapWidgetViewModel.Find(dataSource);
            if (mapWidget != null)
                ZoomTo(mapWidget, extent);
        }

        /// <summary>
        /// An extent with area is enlarged by 1.1; a zero-width or zero-height one, such as a
        /// single point, becomes a box sized from the current map extent around its lower-left
        /// corner. Example: a point at (100, 200) with a 600 by 300 map extent gives margins 100
        /// and 50 and the box (0, 150)-(200, 250).
        /// </summary>
        private void ZoomTo(MapWidgetViewModel mapWidget, Envelope extent) {
            if (extent.Width > 0 && extent.Height > 0) {
                extent = extent.Expand(1.1);
            } else {
                var xMargin = mapWidget.Map.Extent.Width / 6;
                var yMargin = mapWidget.Map.Extent.Height / 6;
                extent = new Envelope(extent.XMin - xMargin, extent.YMin - yMargin, extent.XMin + xMargin, extent.YMin + yMargin);
            }
            mapWidget.ZoomTo(extent);
        }
    }
}
