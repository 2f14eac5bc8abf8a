/*
 * Drives a legend widget by binding it to the map widget whose Id matches the legend's MapId and
 * exposing the IDs of that map's legend-visible layers. Changing MapWidget moves the Repaired and
 * Initialized handlers from the old map to the new one, and each of those events rebuilds LayerIDs
 * from the map's web map. MapId changes on the widget, a configuration dialog, and the removal of
 * the map's container all reassign MapWidget. Activate must run before container removals are
 * observed. After the view refreshes, LegendRefreshed tags each legend item with its layer.
 */
using ESRI.ArcGIS.AppCore.Widgets.Properties;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using System;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using System.Collections.Specialized;
using System.ComponentModel;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.Client.Toolkit.DataSources;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Legend.Config;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Legend
{
    internal class LegendWidgetViewModel : WidgetViewModel
    {
        public LegendWidgetViewModel(LegendWidget widget)
        {
            Widget = widget;
            Widget.PropertyChanged += Widget_PropertyChanged;
            // Starts as an empty array, not null, so bindings see no layers until a map is found.
            LayerIDs = new string[0];
        }

        public override void Activate()
        {
            OperationViewModel.Instance.WidgetContainers.CollectionChanged += WidgetContainers_CollectionChanged;
            // Picks the first widget with a matching Id; the result is null if there is none or if
            // it is not a map widget.
            MapWidget = OperationViewModel.Instance.Widgets.FirstOrDefault(w => w.Id == LegendWidget.MapId)
                as MapWidgetViewModel;
        }

        public override void Deactivate()
        {
            OperationViewModel.Instance.WidgetContainers.CollectionChanged -= WidgetContainers_CollectionChanged;
        }

        public override string MapConsumer { get { return MapWidget == null ? null : MapWidget.Id; } }

        private void WidgetContainers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Remove)
                return;
            // Drops the map reference only when one of the removed containers holds the current
            // map, so its events stop driving this legend.
            if (e.OldItems.Cast<WidgetContainerViewModel>().Any(wc => wc.Widget == _mapWidget))
                MapWidget = null;
        }

        private void Widget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-resolves the map whenever MapId changes, so a new MapId takes effect without
            // reactivation.
            if (e.PropertyNameIs(() => LegendWidget.MapId))
                MapWidget = OperationViewModel.Instance.Widgets.FirstOrDefault(w => w.Id == LegendWidget.MapId)
                    as MapWidgetViewModel;
        }

        private LegendWidget LegendWidget { get { return Widget as LegendWidget; } }

        private MapWidgetViewModel _mapWidget;
        public MapWidgetViewModel MapWidget
        {
            get
            {
                return _mapWidget;
            }
            set
            {
                var old = _mapWidget;
                // Keeps the previous map so its handlers can be detached; nothing is rewired when
                // SetProperty reports no change.
                if (!SetProperty(ref _mapWidget, value, "MapWidget"))
                    return;

                if (old != null)
                {
                    old.Repaired -= MapWidget_Repaired;
                    old.Initialized -= MapWidget_Initialized;
                }
                if (_mapWidget != null)
                {
                    _mapWidget.Repaired += MapWidget_Repaired;
                    _mapWidget.Initialized += MapWidget_Initialized;
                    // The map may already be initialized, so layers are loaded now instead of
                    // waiting for an event.
                    if (_mapWidget.IsInitialized)
                        InitializeLayers();
                }
            }
        }

        private void MapWidget_Repaired(object sender, EventArgs e)
        {
            InitializeLayers();
        }

        private void MapWidget_Initialized(object sender, EventArgs e)
        {
            InitializeLayers();
        }

        private void InitializeLayers()
        {
            // Falls back to an empty array when there is no map or web map. For example, layers A
            // (ShowLegend true) and B (false) give ["A"].
            LayerIDs = MapWidget != null && MapWidget.WebMap != null ? MapWidget.WebMap.OperationalLayers.Where(l => l.ShowLegend).Select(layer => layer.Id).ToArray() : new string[0];
        }

        private string[] _layerIds;
        public string[] LayerIDs
        {
            get
            {
                return _layerIds;
            }
            private set
            {
                SetProperty(ref _layerIds, value, "LayerIDs");
            }
        }

        public override bool CanConfigure
        {
            get
            {
                return true;
            }
        }

        public override bool Configure(ViewModel owner, IList<DataSource> dataSources)
        {
            var configViewModel = new LegendDialogViewModel(this);
            var result = DialogManager.ShowDialog(configViewModel, owner);
            // Returns false both for a cancelled dialog (false) and for a null result.
            if (!result.GetValueOrDefault() || !result.HasValue)
                return false;
            // MapId is only overwritten when a map was chosen, so leaving it unset keeps the
            // current binding.
            if (configViewModel.MapWidget != null)
                LegendWidget.MapId = configViewModel.MapWidget.Id;
            // Writes the caption to both the view model and the widget in one chained assignment.
            LegendWidget.Caption = Caption = configViewModel.Caption;
            return true;
        }

        public void LegendRefreshed(ESRI.ArcGIS.Client.Toolkit.Legend legend)
        {
            if (legend.LayerItems == null)
                return;
            foreach (var layer in legend.LayerItems)
            {
                if (layer.LegendItems != null)
                    foreach (var legendItem in layer.LegendItems)
                        legendItem.Tag = layer.Layer;
            }
        }
    }
}
