/*
 * Model for the map widget: which map to show, coordinate display and notation, feature pop-ups,
 * map tools, feature actions, data sources saved with the widget, and the basemap choice. Its
 * export flags mark it as a data source provider. Every value except Basemap changes through
 * SetProperty. Code changes Basemap only through ChangeBasemap.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    [DataContract(Name = "mapWidget")]
    [ExportWidget(DisplayName = "Map", Description = "MapWidgetDescription", ImagePath = "Map16.png", DataSourceProvider = true)]
    internal class MapWidget : Widget
    {
        private string _mapId;
        private bool _showCoordinates;
        private CoordinateNotation _coordinateNotation;
        private bool _showFeaturePopups;
        private List<MapTool> _mapTools;
        private List<FeatureAction> _featureActions;
        private List<DataSource> _persistedDataSources;
        private string _basemap;
        private bool _turnOffBasemap;

        public MapWidget()
        {
            // Type is set here because the base class lets only subclasses set it.
            Type = WidgetType.MapWidget;
        }

        [DataMember(Name = "mapId")]
        public string MapId
        {
            get { return _mapId; }
            set { SetProperty(ref _mapId, value, "MapId"); }
        }

        [DataMember(Name = "showCoordinates")]
        public bool ShowCoordinates
        {
            get { return _showCoordinates; }
            set { SetProperty(ref _showCoordinates, value, "ShowCoordinates"); }
        }

        [DataMember(Name = "coordinateNotation")]
        public CoordinateNotation CoordinateNotation
        {
            get { return _coordinateNotation; }
            set { SetProperty(ref _coordinateNotation, value, "CoordinateNotation"); }
        }

        [DataMember(Name = "showFeaturePopups")]
        public bool ShowFeaturePopups
        {
            get { return _showFeaturePopups; }
            set { SetProperty(ref _showFeaturePopups, value, "ShowFeaturePopups"); }
        }

        [DataMember(Name = "mapTools")]
        public List<MapTool> MapTools
        {
            get { return _mapTools; }
            set { SetProperty(ref _mapTools, value, "MapTools"); }
        }

        [DataMember(Name = "featureActions")]
        public List<FeatureAction> FeatureActions
        {
            get { return _featureActions; }
            set { SetProperty(ref _featureActions, value, "FeatureActions"); }
        }

        // The basemap chosen for the map by its id, or null for no basemap; ChangeBasemap sets it.
        [DataMember(Name = "basemap")]
        public string Basemap
        {
            get { return _basemap; }
            // Used when saved data is read; it stores the value without raising a change notice.
            private set { _basemap = value; }
        }

        // True when "No basemap" was chosen for the map, so the view opens without one.
        [DataMember(Name = "turnOffBasemap")]
        public bool TurnOffBasemap
        {
            get { return _turnOffBasemap; }
            // Kept apart from Basemap and changed through SetProperty. ChangeBasemap(null) does
            // not touch it, so the two are saved as separate values.
            set { SetProperty(ref _turnOffBasemap, value, "TurnOffBasemap"); }
        }

        // Shows the basemap with that id on the widget's map, or no basemap for null. Every call is
        // told to the map, also one that repeats the choice.
        public void ChangeBasemap(string basemapId)
        {
            _basemap = basemapId;
            // The field is written first and the notice is raised afterwards, so listeners that
            // read Basemap see the new id.
            OnPropertyChanged("Basemap");
        }

        [DataMember(Name = "persistedDataSources")]
        public List<DataSource> PersistedDataSources
        {
            get { return _persistedDataSources; }
            set { SetProperty(ref _persistedDataSources, value, "PersistedDataSources"); }
        }

    }
}
