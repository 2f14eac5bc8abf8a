using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.ContentBrowser;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Widgets.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector;
using ESRI.ArcGIS.Client.Portal;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    internal class DataSourcesDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// Owns StandaloneDataSources, Widgets and UpdateDataSource, all of which this dialog reads
        /// or changes directly rather than on a copy.
        /// </summary>
        private readonly OperationViewModel _operationViewModel;
        private DataSourceViewModel _selectedDataSource;
        private bool _isBusy;
        /// <summary>
        /// Mirrors the selected data source's AutoUpdate so the dialog can bind to it; the setter
        /// writes changes back to that source.
        /// </summary>
        private bool _autoUpdate;

        public DataSourcesDialogViewModel(OperationViewModel operationViewModel)
        {
            _operationViewModel = operationViewModel;
            var dataSources = new ObservableCollectionWithItemNotify<DataSourceViewModel>();
            DataSources = dataSources;
            // Subscribing to item changes lets a change inside one DataSourceViewModel refresh the
            // dialog's derived flags, not only additions and removals.
            dataSources.ItemChanged += DataSources_ItemChanged;
            // When the operation has no list, the dialog starts empty and nothing is selected.
            if (_operationViewModel.StandaloneDataSources != null)
            {
                foreach (DataSource dataSource in _operationViewModel.StandaloneDataSources)
                {
                    DataSources.Add(new DataSourceViewModel(dataSource));
                }
            }
            if (DataSources.Count > 0)
                SelectedDataSource = DataSources[0];
        }

        void DataSources_ItemChanged(object sender, ItemPropertyChangedEventArgs<DataSourceViewModel> e)
        {
            // Only a change to an item's Image triggers the refresh; any other item property
            // change is ignored here.
            if (e.Args.PropertyNameIs(() => e.Item.Image))
            {
                NotifyPropertyChanged(() => DataSources);
                NotifyPropertyChanged(() => CanAddFilter);
                NotifyPropertyChanged(() => CanEditFilter);
                NotifyPropertyChanged(() => CanRemoveFilter);
                NotifyPropertyChanged(() => CanDelete);
                NotifyPropertyChanged(() => HasFilter);
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            private set { SetProperty(ref _isBusy, value, "IsBusy"); }
        }

        public ObservableCollection<DataSourceViewModel> DataSources { get; private set; }

        public DataSourceViewModel SelectedDataSource
        {
            get { return _selectedDataSource; }
            set
            {
                // The follow-up work runs only when SetProperty reports that the selection
                // actually changed.
                if (SetProperty(ref _selectedDataSource, value, "SelectedDataSource"))
                {
                    // Clearing the selection leaves AutoUpdate at its last value; setting it here
                    // goes through the AutoUpdate setter, which writes the same value back to this
                    // source.
                    if (_selectedDataSource != null)
                        AutoUpdate = _selectedDataSource.DataSource.AutoUpdate;
                    NotifyPropertyChanged(() => CanAddFilter);
                    NotifyPropertyChanged(() => CanEditFilter);
                    NotifyPropertyChanged(() => CanRemoveFilter);
                    NotifyPropertyChanged(() => CanDelete);
                    NotifyPropertyChanged(() => HasFilter);
                }
            }
        }

        public async void AddServiceItem()
        {
            // The portal browser is limited to feature service and WMS layer items.
            var portalItemsDialog = new ContentBrowserDialogViewModel(new List<ItemType>{ItemType.FeatureService, ItemType.WMSLayer});
            portalItemsDialog.Title = StringResources.ChooseFeatureService;
            bool? dialogResult = DialogManager.ShowDialog(portalItemsDialog, this);
            // The condition holds only when the dialog returned true; false or null (cancelled)
            // does nothing.
            if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
            {
                // IsBusy stays true across the awaits below, so every early return must reset it.
                IsBusy = true;
                var item = await PortalItemViewModel.GetItemAndData(portalItemsDialog.SelectedItem.Id);
                if (item == null)
                {
                    DialogManager.ShowMessageBox(StringResources.GetLayerItemError, StringResources.AddDataSourceError);
                    IsBusy = false;
                    return;
                }
                // A URL that already points at a sublayer is created directly and is the only path
                // that passes includeTables as true.
                if (FeatureService.IsSublayerUrl(item.Url))
                    await CreateDataSource(item.Url, item, true);
                else
                {
                    FeatureService featureService = await FeatureService.GetServiceInfo(item.Url);
                    if (featureService == null)
                    {
                        DialogManager.ShowMessageBox(StringResources.GetLayerItemError, StringResources.AddDataSourceError);
                        IsBusy = false;
                        return;
                    }
                    // Services older than 10.1 are rejected before any layer is created; for
                    // example, 10.0 fails this check and 10.1 passes.
                    if (featureService.Version < 10.1)
                    {
                        DialogManager.ShowMessageBox(StringResources.InvalidLayerPreTenOne, StringResources.AddDataSourceError);
                        IsBusy = false;
                        return;
                    }
                    // A service with exactly one layer skips the layer picker and builds that
                    // layer's sublayer URL from its Id.
                    if (featureService.Layers.Length == 1)
                    {
                        //If there is only one layer in the service, try to load it directly.
                        await CreateDataSource(FeatureService.BuildSublayerUrl(item.Url, featureService.Layers[0].Id), item);
                    }
                    else
                    {
                        var layersDialog = new FeatureServiceLayersDialogViewModel(featureService);
                        bool? result = DialogManager.ShowDialog(layersDialog, this);
                        if (!result.GetValueOrDefault() || !result.HasValue)
                        {
                            IsBusy = false;
                            return;
                        }
                        var items = layersDialog.LayerContent.SelectedLayers;
                        // The selected layers are created concurrently, so sources are added in
                        // the order their initialization finishes, and each failure shows its own
                        // message box.
                        await Task.WhenAll(items.Select(layer =>
                            CreateDataSource(layer.FeatureLayer.Url, item)));
                    }
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// Unlike AddServiceItem, this path never sets IsBusy.
        /// </summary>
        public async void AddServiceUrl()
        {
            var dialog = new AddFeatureDataSourceDialogViewModel();
            bool? dialogResult = DialogManager.ShowDialog(dialog, this);
            if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
            {
                // The dialog yields either a single ready data source or a set of chosen layers,
                // and these two cases are handled separately.
                if (dialog.DataSource != null)
                {
                    AddDataSource(dialog.DataSource);
                }
                else
                {
                    // Each chosen layer goes through OnLayerLoaded, which uses the name-based
                    // CreateDataSource overload.
                    await Task.WhenAll(dialog.LayerContent.SelectedLayers.Select(_ => OnLayerLoaded(_)));
                }
            }
        }

        public bool CanDelete
        {
            get { return SelectedDataSource != null; }
        }

        /// <summary>
        /// Requires a selection, as guarded by CanDelete; SelectedDataSource is read before any
        /// null check.
        /// </summary>
        public void Delete()
        {
            if (!PromptToRemoveDataSource(SelectedDataSource.DataSource))
                return;
            // The source is removed from the operation first, then its view model is removed from
            // the list, so the two collections stay parallel.
            _operationViewModel.StandaloneDataSources.Remove(SelectedDataSource.DataSource);
            int selectedIndex = DataSources.IndexOf(SelectedDataSource);
            DataSources.Remove(SelectedDataSource);
            // The next item takes the removed item's position; when the last item is removed, the
            // previous one is selected instead. For example, deleting index 2 of 3 leaves Count 2,
            // so the index becomes 1; deleting the only item gives -1, and no new selection is
            // made.
            if (selectedIndex == DataSources.Count)
                selectedIndex--;
            if (selectedIndex >= 0)
                SelectedDataSource = DataSources[selectedIndex];
        }

        private bool PromptToRemoveDataSource(DataSource dataSource)
        {
            IList<Widgets.WidgetViewModel> dependentWidgets = Util.GetDependentWidgets(dataSource, _operationViewModel.Widgets);
            // With no dependent widgets the removal goes ahead without asking; otherwise the user
            // must confirm in the dependent-widgets dialog.
            if (dependentWidgets.Count < 1)
                return true;

            var dialog = new DependentWidgetsDialogViewModel(dataSource, dependentWidgets);
            bool? dialogResult = DialogManager.ShowDialog(dialog, this);
            return dialogResult.GetValueOrDefault() && dialogResult.HasValue;
        }

        private async Task CreateDataSource(string url, PortalItemViewModel item, bool includeTables = false)
        {
            var dataSource = new FeatureServiceDataSource();
            // includeTables is forwarded to Initialize; a false result shows an error message and
            // adds nothing.
            bool initialized = await dataSource.Initialize(url, item, includeTables);
            if (!initialized)
            {
                DialogManager.ShowMessageBox(StringResources.InitDataSourceError, StringResources.AddDataSourceError);
                return;
            }
            // The layer-level version is checked after initialization, in addition to the
            // service-level check in AddServiceItem.
            if (dataSource.FeatureLayer.Version < 10.1)
            {
                DialogManager.ShowMessageBox(StringResources.InvalidServicePreTenOne, StringResources.AddDataSourceError);
                return;
            }
            AddDataSource(dataSource);
        }

        private async Task CreateDataSource(string url, string name)
        {
            var dataSource = new FeatureServiceDataSource();
            // The name is set before Initialize runs; this overload has no version check.
            dataSource.Name = name;
            bool initialized = await dataSource.Initialize(url);
            if (!initialized)
            {
                DialogManager.ShowMessageBox(StringResources.InitDataSourceError, StringResources.AddDataSourceError);
                return;
            }
            AddDataSource(dataSource);
        }

        private void AddDataSource(FeatureServiceDataSource dataSource)
        {
            _operationViewModel.StandaloneDataSources.Add(dataSource);
            DataSources.Add(new DataSourceViewModel(dataSource));
            // The first item is selected only when nothing is selected yet, so adding sources
            // never moves an existing selection.
            if (SelectedDataSource == null && DataSources.Count > 0)
                SelectedDataSource = DataSources[0];
        }

        public bool AutoUpdate
        {
            get { return _autoUpdate; }
            // The value is written back only when it changed and a source is selected; with no
            // selection the dialog just keeps the value.
            set { if (SetProperty(ref _autoUpdate, value, "AutoUpdate") && SelectedDataSource != null) SelectedDataSource.DataSource.AutoUpdate = _autoUpdate; }
        }

        public void ViewUrl()
        {
            // Passes the selected item's Url to Process.Start; with no selection it does nothing.
            if (SelectedDataSource != null)
                Process.Start(new ProcessStartInfo(SelectedDataSource.Url));
        }

        public bool HasFilter
        {
            // True only for a FeatureServiceDataSource whose Filter is set; other data source
            // types never report a filter.
            get { return SelectedDataSource != null && SelectedDataSource.DataSource is FeatureServiceDataSource && ((FeatureServiceDataSource)SelectedDataSource.DataSource).Filter != null; }
        }

        public bool CanAddFilter
        {
            // Does not depend on HasFilter, so adding stays available when a filter already exists
            // and would replace it.
            get { return SelectedDataSource != null && SelectedDataSource.DataSource is FeatureServiceDataSource && !SelectedDataSource.DataSource.IsBroken; }
        }

        public void AddFilter()
        {
            // Requires CanAddFilter; the dialog gets null as its starting query, so the user
            // builds one from scratch.
            var dataSource = SelectedDataSource.DataSource as FeatureServiceDataSource;
            var dialog = new QueryDefinitionDialogViewModel(SelectedDataSource.DataSource, null){ShowName = false, AllowParameters = false};
            bool? dialogResult = DialogManager.ShowDialog(dialog, this);
            if (!dialogResult.GetValueOrDefault() || !dialogResult.HasValue)
                return;
            // The new query replaces any existing Filter, and the operation is told about the
            // change before the flags are re-raised.
            dataSource.Filter = dialog.CreateQuery();
            _operationViewModel.UpdateDataSource(dataSource);
            NotifyPropertyChanged(() => HasFilter);
            NotifyPropertyChanged(() => CanEditFilter);
            NotifyPropertyChanged(() => CanRemoveFilter);
        }

        public bool CanEditFilter
        {
            // CanEditFilter and CanRemoveFilter use the same rule: a filter exists and the source
            // is not broken.
            get { return HasFilter && !SelectedDataSource.DataSource.IsBroken; }
        }

        public void EditFilter()
        {
            var dataSource = SelectedDataSource.DataSource as FeatureServiceDataSource;
            // The current Filter seeds the dialog; because a filter exists before and after the
            // edit, HasFilter does not change and no flags are re-raised.
            var dialog = new QueryDefinitionDialogViewModel(SelectedDataSource.DataSource, dataSource.Filter){ShowName = false, AllowParameters = false};
            bool? dialogResult = DialogManager.ShowDialog(dialog, this);
            if (!dialogResult.GetValueOrDefault() || !dialogResult.HasValue)
                return;
            dataSource.Filter = dialog.CreateQuery();
            _operationViewModel.UpdateDataSource(dataSource);
        }

        public bool CanRemoveFilter
        {
            get { return HasFilter && !SelectedDataSource.DataSource.IsBroken; }
        }

        public void RemoveFilter()
        {
            var dataSource = SelectedDataSource.DataSource as FeatureServiceDataSource;
            // Clearing Filter to null makes HasFilter false, and the operation is updated with the
            // unfiltered source.
            dataSource.Filter = null;
            _operationViewModel.UpdateDataSource(dataSource);
            NotifyPropertyChanged(() => HasFilter);
        }

        /// <summary>
        /// Adapts a selected layer from the URL dialog to the name-based CreateDataSource, using
        /// the layer's own name and URL.
        /// </summary>
        private Task OnLayerLoaded(FeatureServiceDataLayerViewModel layer)
        {
            return CreateDataSource(layer.FeatureLayer.Url, layer.Name);
        }
    }
}
