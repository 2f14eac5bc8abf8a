/*
 * Runs the highlight feature action: it resolves the map widget showing the data source, swaps
 * each feature for the matching graphic drawn on that map where one exists, optionally pans or
 * zooms to them per the action's UpdateExtent, and draws short-lived symbols for them on a shared
 * feedback layer. Configure edits UpdateExtent through a dialog, and that stored value steers
 * later runs.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Config;

using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Mapping;
using ESRI.ArcGIS.AppCore.Widgets.Resources;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions {
    internal class HighlightActionViewModel : FeatureActionViewModel {
        public HighlightActionViewModel(HighlightAction action)
            :base(action) {
        }

        private HighlightAction HighlightAction {
            get { return Action as HighlightAction; }
        }

        public override bool CanExecute(DataSource dataSource, IList<Graphic> features) {
            return MapWidgetViewModel.Find(dataSource) != null;
        }

        /// <summary>
        /// Declared async void so it can await each graphic lookup; the caller regains control at
        /// the first await, before any pan, zoom or highlight.
        /// </summary>
        public override async void Execute(DataSource dataSource, IList<Graphic> features) {
            var mapWidget = MapWidgetViewModel.Find(dataSource);
            if (mapWidget == null)
                return;

            // Find the map graphic for each feature
            var graphics = new List<Graphic>();
            foreach (var feature in features) {
                // Lookups run one at a time in feature order; a feature with no map graphic is
                // used itself, so the list keeps one entry per feature.
                var graphic = await mapWidget.FindGraphic(dataSource.FeatureLayer, feature);
                graphics.Add(graphic ?? feature);
            }

            // Zoom to or pan to the features if specified
            if (graphics.Count > 0) {
                if (HighlightAction.UpdateExtent == UpdateExtentType.Pan) {
                    Envelope extent = null;
                    foreach (var graphic in graphics) {
                        if (extent == null)
                            extent = graphic.Geometry.Extent;
                        else
                            extent = extent.Union(graphic.Geometry.Extent);
                    }
                    if (features.Count > 1)
                        extent = extent.Expand(1.1);
                    mapWidget.Map.PanTo(extent.GetCenter());
                } else if (HighlightAction.UpdateExtent == UpdateExtentType.Zoom) {
                    // Zooming reuses the zoom action's extent logic; it is built with a null
                    // action because only CanExecute and Execute are used.
                    var zoomToAction = new ZoomToActionViewModel(null);
                    if (zoomToAction.CanExecute(dataSource, graphics))
                        zoomToAction.Execute(dataSource, graphics);
                }

                // Highlight the features
                Highlight(mapWidget, graphics);
            }
        }

        public override bool CanConfigure {
            get { return true; }
        }

        public override bool Configure(ViewModel owner) {
            var settingsViewModel = new HighlightActionDialogViewModel(HighlightAction);
            var result = DialogManager.ShowDialog(settingsViewModel, owner);
            // Any result other than true, including null, leaves UpdateExtent unchanged and
            // reports false.
            if (result != true)
                return false;
            HighlightAction.UpdateExtent = settingsViewModel.UpdateExtent;
            return true;
        }

        /// <summary>
        /// Clearing first means only the latest features stay highlighted; one symbolised copy is
        /// added per geometry, and the layer is cleared again after the 2000 delay passed to
        /// DelayedCallback.
        /// </summary>
        private void Highlight(MapWidgetViewModel mapWidget, IList<Graphic> features) {
            var layer = FindLayer(mapWidget, "HighlightActionFeedback");
            layer.Graphics.Clear();
            IList<Graphic> graphics = new List<Graphic>();
            foreach (var feature in features) {
                graphics.Add(HighLightGraphic(layer, feature.Geometry));
            }
            layer.Graphics.AddRange(graphics);
            Widgets.Common.Util.DelayedCallback(2000, () => layer.Graphics.Clear());
        }

        /// <summary>
        /// The new graphic shares the input geometry; geometry types other than point, polygon and
        /// polyline, such as an envelope, get no symbol.
        /// </summary>
        private Graphic HighLightGraphic(GraphicsLayer layer, Geometry geometry) {
            var g = new Graphic {
                Geometry = geometry
            };
            if (geometry is MapPoint) {
                g.Symbol = AppResources.Dictionary["HighlightMarkerSymbol"] as Symbol;
            } else if (geometry is Polygon) {
                g.Symbol = AppResources.Dictionary["HighlightFillSymbol"] as Symbol;
            } else if (geometry is Polyline) {
                g.Symbol = AppResources.Dictionary["HighlightLineSymbol"] as Symbol;
            }
            return g;
        }

        /// <summary>
        /// Creates the named feedback layer on first use, then reads it back from the map's layers
        /// by id so later calls reuse it.
        /// </summary>
        private GraphicsLayer FindLayer(MapWidgetViewModel mapWidget, string layerId) {
            var layers = mapWidget.Map.Layers;
            if (layers[layerId] == null) {
                MappingUtils.CreateFeedbackLayer(mapWidget.Map, layerId);
            }
            return layers[layerId] as GraphicsLayer;
        }
    }
}
