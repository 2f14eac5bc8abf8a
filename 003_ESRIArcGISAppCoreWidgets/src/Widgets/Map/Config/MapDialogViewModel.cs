using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Infrastructure.Webmap;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.ContentBrowser;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.FeatureService;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config
{
    /// <summary>
    /// Configuration dialog of the map widget: the web map, basemap, tools, feature actions,
    /// coordinate display and the sublayers of the map's dynamic services offered as data sources.
    /// OK hands the choices to the map through the apply callback.
    /// </summary>
    internal class MapDialogViewModel : DialogViewModel
    {
        private readonly MapWidgetViewModel _mapWidget;
        private readonly Func<MapDialogViewModel, Task> _apply;
        private string _selectedBasemap;
        private string _mapId;

        public MapDialogViewModel(MapWidgetViewModel mapWidget, Func<MapDialogViewModel, Task> apply)
        {
            _mapWidget = mapWidget;
            _apply = apply;
            var widget = mapWidget.MapWidget;
            _mapId = widget.MapId;
            FeatureActionList = new FeatureActionListViewModel(widget.FeatureActions);
            SelectedMapTools = widget.MapTools != null ? new List<MapTool>(widget.MapTools) : new List<MapTool>();
            CoordinateDisplaySetting = new CoordinateDisplaySettingViewModel(this, widget.ShowCoordinates, widget.CoordinateNotation);
            ShowFeaturePopups = widget.ShowFeaturePopups;
            SelectedDataSources = mapWidget.DataSources.Select(d => new DataSourceViewModel(null, null, d, null)).ToList();
            // The basemap shown: none when it is turned off, else the one chosen or the web map's own.
            _selectedBasemap = (mapWidget.ApplicationProperties.TurnOffBasemap ?? false) ? DialogResources.Resources.NoBasemap :
                widget.Basemap ?? (mapWidget.WebMap != null ? WebmapHelper.GetBasemapId(mapWidget.WebMap.Basemap) : null);
            Basemaps = new ObservableCollection<string> { DialogResources.Resources.NoBasemap };
            if (_selectedBasemap != null && _selectedBasemap != DialogResources.Resources.NoBasemap)
                Basemaps.Add(_selectedBasemap);
            LoadBasemaps().CheckErrors();
            DynamicServices = mapWidget.Map == null ? new List<MapDynamicMapServiceViewModel>() :
                mapWidget.Layers.OfType<ArcGISDynamicMapServiceLayer>().Select(l => new MapDynamicMapServiceViewModel(l, mapWidget)).ToList();
        }

        // No basemap, the basemap shown, and the basemap gallery's basemaps by id.
        public ObservableCollection<string> Basemaps { get; private set; }

        private async Task LoadBasemaps()
        {
            foreach (var basemap in await MapTools.BasemapGallery.BasemapGalleryViewModel.FindBasemaps() ?? new ArcGISPortalItem[0])
            {
                if (!Basemaps.Contains(basemap.Title))
                    Basemaps.Add(basemap.Title);
            }
        }

        public string SelectedBasemap
        {
            get { return _selectedBasemap; }
            set { SetProperty(ref _selectedBasemap, value, "SelectedBasemap"); }
        }

        // The web map the widget shows, chosen through the content browser.
        public string MapId
        {
            get { return _mapId; }
            set
            {
                SetProperty(ref _mapId, value, "MapId");
                NotifyPropertyChanged(() => CanOk);
            }
        }

        public void ChooseWebMap()
        {
            var dialog = new ContentBrowserDialogViewModel(ItemType.WebMap);
            if (DialogManager.ShowDialog(dialog, this) == true && dialog.SelectedItem != null)
                MapId = dialog.SelectedItem.Id;
        }

        public override bool CanOk
        {
            get { return !string.IsNullOrEmpty(MapId); }
        }

        public FeatureActionListViewModel FeatureActionList { get; private set; }

        // The feature actions included in the list, taken when OK is pressed.
        public List<FeatureAction> FeatureActions { get; private set; }

        public List<MapTool> SelectedMapTools { get; private set; }

        public CoordinateDisplaySettingViewModel CoordinateDisplaySetting { get; private set; }

        // Whether a click on the map shows the popups of the features there.
        public bool ShowFeaturePopups { get; set; }

        public IList<DataSourceViewModel> SelectedDataSources { get; private set; }

        public IList<MapDynamicMapServiceViewModel> DynamicServices { get; private set; }

        public override async void Ok()
        {
            _mapWidget.MapWidget.ShowFeaturePopups = ShowFeaturePopups;
            FeatureActions = FeatureActionList.GetIncludedFeatureActions();
            await _apply(this);
            // Coordinates are shown on the map that _apply has built.
            _mapWidget.MapWidget.ShowCoordinates = CoordinateDisplaySetting.ShowCoordinates;
            _mapWidget.MapWidget.CoordinateNotation = CoordinateDisplaySetting.CoordinateNotation;
            base.Ok();
        }
    }

    /// <summary>
    /// A dynamic map service of the map; checking it offers its sublayers as data sources.
    /// </summary>
    internal class MapDynamicMapServiceViewModel : ViewModel
    {
        private bool _serviceChecked;

        public MapDynamicMapServiceViewModel(ArcGISDynamicMapServiceLayer layer, MapWidgetViewModel mapWidget)
        {
            Name = layer.ID;
            Layers = new ObservableCollection<TreeViewItemViewModel>();
            LoadLayers(layer, mapWidget).CheckErrors();
        }

        // Offers each sublayer once its layer info has been read from the service.
        private async Task LoadLayers(ArcGISDynamicMapServiceLayer layer, MapWidgetViewModel mapWidget)
        {
            if (layer.Layers == null)
                return;
            foreach (var info in layer.Layers)
            {
                var featureLayer = new FeatureLayer { Url = layer.Url + "/" + info.ID };
                if (!await featureLayer.InitializeLayer(false))
                    continue;
                var dataSource = mapWidget.DataSources.FirstOrDefault(d => d.FeatureLayer != null && d.FeatureLayer.Url == featureLayer.Url);
                Layers.Add(new MapFeatureLayerViewModel(null, featureLayer, Name, dataSource));
            }
        }

        public string Name { get; private set; }

        public bool ServiceChecked
        {
            get { return _serviceChecked; }
            set { SetProperty(ref _serviceChecked, value, "ServiceChecked"); }
        }

        public IList<TreeViewItemViewModel> Layers { get; private set; }
    }

    /// <summary>
    /// A sublayer of a dynamic map service; checked, it gets a data source, unchecked it loses it.
    /// </summary>
    internal class MapFeatureLayerViewModel : TreeViewItemViewModel
    {
        private bool _layerChecked;

        public MapFeatureLayerViewModel(TreeViewItemViewModel parent, FeatureLayer featureLayer, string serviceName, DataSource dataSource)
            : base(parent, false)
        {
            FeatureLayer = featureLayer;
            ServiceName = serviceName;
            DataSource = dataSource;
            _layerChecked = dataSource != null;
        }

        public FeatureLayer FeatureLayer { get; private set; }

        public FeatureLayerInfo LayerInfo
        {
            get { return FeatureLayer.LayerInfo; }
        }

        public string ServiceName { get; set; }

        public DataSource DataSource { get; set; }

        public bool LayerChecked
        {
            get { return _layerChecked; }
            set { SetProperty(ref _layerChecked, value, "LayerChecked"); }
        }

        public IList<TreeViewItemViewModel> Sublayers
        {
            get { return Children; }
        }
    }
}
