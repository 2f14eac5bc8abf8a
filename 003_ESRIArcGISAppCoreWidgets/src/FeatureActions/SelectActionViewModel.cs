/*
 * Selects the given features on the map through the selection data source that the map widget
 * provides for the same feature layer. CanExecute and Execute both find that source by comparing
 * feature layer references; Execute then reads each feature's object id and hands the list of ids
 * to SelectGraphics.
 */
using System.Collections.Generic;
using System.Windows;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Config;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions {
    internal class SelectActionViewModel : FeatureActionViewModel {
        public SelectActionViewModel(SelectAction action)
            : base(action) {
        }

        public override bool CanExecute(DataSource dataSource, IList<Graphic> features) {
            return AllowExecute(dataSource);
        }

        public override void Execute(DataSource dataSource, IList<Graphic> features) {
            var mapWidget = MapWidgetViewModel.Find(dataSource);
            if (mapWidget == null)
                return;
            FeatureSelectionDataSource selectionDataSource = null;
            // The loop has no break, so if several sources share the layer the last one is used;
            // the typed foreach casts each element and throws if one is not a
            // FeatureSelectionDataSource.
            foreach (FeatureSelectionDataSource s in mapWidget.ProvidedSelectionDataSources) {
                if (s.FeatureLayer == dataSource.FeatureLayer)
                    selectionDataSource = s;
            }
            if (selectionDataSource == null)
                return;
            var objectIds = new List<int>();
            foreach (var feature in features) {
                // The attribute named by the layer's ObjectIdField is unboxed to int; a missing
                // key or a value of another type throws.
                objectIds.Add((int)feature.Attributes[dataSource.FeatureLayer.LayerInfo.ObjectIdField]);
            }
            mapWidget.SelectGraphics(selectionDataSource, objectIds);
        }

        private bool AllowExecute(DataSource dataSource) {
            var mapWidget = MapWidgetViewModel.Find(dataSource);
            if (mapWidget == null)
                return false;
            foreach (FeatureSelectionDataSource selectionDataSource in mapWidget.ProvidedSelectionDataSources) {
                if (selectionDataSource.FeatureLayer == dataSource.FeatureLayer)
                    return true;
            }
            return false;
        }
    }
}
