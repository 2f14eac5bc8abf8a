using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    internal partial class MapWidgetViewModel
    {
        private bool _isBusy;
        private string _busyContent;
        private string _mapName;
        private MapPopupHelper _mapPopupHelper;

        private MapPopupHelper MapPopupHelper
        {
            get { return _mapPopupHelper ?? (_mapPopupHelper = new MapPopupHelper(this)); }
        }

        // The popup sources of the map's layers, by name or sublayer url, that identify reuses.
        internal Dictionary<string, FeaturePopupDataSource> PopupDataSources
        {
            get { return _popupDataSources; }
        }

        // A repair that changed what ShowWarning reports tells the map's listeners through Repaired.
        private EventHandler ShowWarningChanged
        {
            get { return Repaired; }
        }

        public bool ShowWarning
        {
            get { return IsBroken; }
        }

        // Set while the web map is repaired; the view shows BusyContent meanwhile.
        public bool IsBusy
        {
            get { return _isBusy; }
            private set { SetProperty(ref _isBusy, value, "IsBusy"); }
        }

        public string BusyContent
        {
            get { return _busyContent; }
            private set { SetProperty(ref _busyContent, value, "BusyContent"); }
        }

        public string MapName
        {
            get { return _mapName; }
            private set { SetProperty(ref _mapName, value, "MapName"); }
        }

        // The widget's data sources as the map dialog last listed them.
        public ObservableCollection<DataSource> SelectedDataSources { get; } = new ObservableCollection<DataSource>();

        private ICommand _executeActionCommand;

        // The feature menu's items run their action through this command while CanExecuteAction
        // allows it.
        public ICommand ExecuteActionCommand
        {
            get { return _executeActionCommand ?? (_executeActionCommand = new FeatureActionCommand(this)); }
        }

        private class FeatureActionCommand : ICommand
        {
            private readonly MapWidgetViewModel _mapWidget;

            public FeatureActionCommand(MapWidgetViewModel mapWidget)
            {
                _mapWidget = mapWidget;
            }

            public event EventHandler CanExecuteChanged
            {
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            public bool CanExecute(object parameter)
            {
                var featureAction = parameter as FeatureActionViewModel;
                return featureAction != null && _mapWidget.CanExecuteAction(featureAction);
            }

            public void Execute(object parameter)
            {
                _mapWidget.ExecuteAction((FeatureActionViewModel)parameter);
            }
        }

        // The name of the service's sublayer with that id, or null.
        private static string GetSubLayerName(MapServiceMetadata.WebServiceInfo info, int sublayerId)
        {
            var layer = info == null ? null : info.Layers.FirstOrDefault(l => l.Id == sublayerId);
            return layer != null ? layer.Name : null;
        }

        // Shows the dialog's new sources; CreateDynamicFeatureLayerDataSource has already kept
        // them with the widget.
        private void AddDataSource(IEnumerable<DataSource> dataSources)
        {
            foreach (var dataSource in dataSources)
                DataSources.Add(dataSource);
        }

        private void RemoveDataSource(IEnumerable<DataSource> dataSources)
        {
            foreach (var dataSource in dataSources.ToList())
                RemoveDataSource(dataSource);
        }

        // The map's feature layers that come from the same service as the given layer.
        private IList<Layer> GetServiceLayers(FeatureLayer featureLayer)
        {
            var serviceUrl = FeatureService.GetServerUrl(featureLayer.Url);
            return Layers.OfType<FeatureLayer>()
                .Where(l => !string.IsNullOrEmpty(l.Url) && string.Equals(FeatureService.GetServerUrl(l.Url), serviceUrl, StringComparison.OrdinalIgnoreCase))
                .Cast<Layer>().ToList();
        }

        // The persisted data sources are part of the widget, so the view is marked as changed.
        private void PersistDataSources()
        {
            if (OperationViewModel.Instance != null)
                OperationViewModel.Instance.Modified = true;
        }

        // A map data source's update refreshes its feature layer on the map's dispatcher, and the
        // followed feature if it is on that layer.
        private async Task UpdateDataSource(DataSource dataSource, Dispatcher dispatcher)
        {
            var featureLayerDataSource = dataSource as FeatureLayerDataSource;
            if (featureLayerDataSource == null || Map == null)
                return;
            await dispatcher.InvokeAsync(() => RefreshFeatureLayer(featureLayerDataSource));
            // That refresh skips the followed feature, which is refreshed by its own path; when
            // that path finds nothing to do while the map is off the feature, the map is brought
            // back to the feature's graphic in the layer.
            if (FollowedFeature == null || featureLayerDataSource.FeatureLayer != FollowedFeatureLayer)
                return;
            await await dispatcher.InvokeAsync(async () =>
            {
                if (!await RefreshFollowedFeatureIfOutsideMapExtent(featureLayerDataSource) && IsCenteringOnFollowedFeature && !IsFollowedFeatureCenteredOnMap)
                    await UpdateMapExtentOnFollowedFeatureUpdate(featureLayerDataSource);
            });
        }

        private void NotifyError(Exception exception, string widgetId)
        {
            exception.Log();
            Error = exception;
        }

        // A dynamic service source that gets a new layer is found on the map by that layer.
        private void dynamicMapServiceDataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var dataSource = (DataSource)sender;
            if (e.PropertyName == "FeatureLayer" && dataSource.FeatureLayer != null)
                _allFeatureLayerDataSources[dataSource.FeatureLayer] = dataSource;
        }

        /// <summary>
        /// Opens the feature action menu for the first feature found at the point, searching the
        /// map's feature layers from the top.
        /// </summary>
        private Task GetFeatureByContextmenu(MapPoint mapPoint, Point screenPosition)
        {
            foreach (var layer in Layers.OfType<FeatureLayer>().Reverse().Where(l => l.Visible))
            {
                var feature = FindGraphics(layer, mapPoint).FirstOrDefault(g => g != null);
                if (feature != null)
                {
                    ShowFeatureLayerContextMenu(layer, feature, screenPosition);
                    break;
                }
            }
            return Task.FromResult(0);
        }
    }

    internal static class ExceptionExtensions
    {
        public static void Log(this Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }

        // A task left running on its own has its failure logged.
        public static async void CheckErrors(this Task task)
        {
            try
            {
                await task;
            }
            catch (Exception exception)
            {
                exception.Log();
            }
        }
    }
}
