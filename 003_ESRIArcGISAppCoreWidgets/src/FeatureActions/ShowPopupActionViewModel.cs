/*
 * Opens the map's popup for a single feature: CanExecute and Execute both require exactly one
 * feature and a map widget showing the data source, and Execute then passes that feature with its
 * data source to ShowFeaturePopup.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions {
    internal class ShowPopupActionViewModel : FeatureActionViewModel {
        public ShowPopupActionViewModel(ShowPopupAction action)
            : base(action) {
        }

        public override bool CanExecute(DataSource dataSource, IList<Graphic> features) {
            if (features.Count != 1)
                return false;
            return MapWidgetViewModel.Find(dataSource) != null;
        }

        public override void Execute(DataSource dataSource, IList<Graphic> features) {
            // Execute repeats the checks and returns quietly when either fails.
            if (features.Count != 1)
                return;
            var mapWidget = MapWidgetViewModel.Find(dataSource);
            if (mapWidget == null)
                return;
            mapWidget.ShowFeaturePopup(dataSource, features[0]);
        }
    }
}
