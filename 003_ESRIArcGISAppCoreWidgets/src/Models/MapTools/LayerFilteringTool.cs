/*
 * A map tool for filtering layers. It saves one QueryCollection per layer, each naming a layer id
 * and the queries offered for that layer. Layers can be set only within this assembly, is held in
 * memory and is not saved. Both setters raise a property change, so bound views refresh.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [DataContract]
    [ExportMapTool(DisplayName = "LayerFilteringTool", Description = "LayerFilteringToolDescription", ImagePath = "FilterDataSource.png")]
    class LayerFilteringTool: MapTool
    {
        private ObservableCollection<LayerListLayer> _layers;
        public ObservableCollection<LayerListLayer> Layers
        {
            get
            {
                return _layers;
            }
            internal set
            {
                // Replacing the collection raises a change for Layers; changes inside the
                // collection are reported by the ObservableCollection itself.
                _layers = value;
                OnPropertyChanged("Layers");
            }
        }

        public LayerFilteringTool()
            : base()
        {
            Type = MapToolType.LayerFilteringTool;
        }

        private QueryCollection[] _queryCollections;

        // The queries offered for each filtered layer; replacing them raises a change notification.
        [DataMember(Name = "queryCollections")]
        public QueryCollection[] QueryCollections
        {
            get { return _queryCollections; }
            set
            {
                _queryCollections = value;
                OnPropertyChanged("QueryCollections");
            }
        }
    }

    /// <summary>
    /// The queries a layer of the map can be filtered by.
    /// </summary>
    [DataContract]
    class QueryCollection
    {
        [DataMember(Name = "layerId")]
        public string LayerId { get; set; }

        [DataMember(Name = "queries")]
        public Query[] Queries { get; set; }
    }
}
