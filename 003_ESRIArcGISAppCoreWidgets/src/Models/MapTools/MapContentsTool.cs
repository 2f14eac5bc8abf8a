/*
 * A map contents tool that holds the layer list in Layers, which only this assembly can set and
 * which is not saved; setting it raises a property change.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [DataContract]
    class MapContentsTool: MapTool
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
                _layers = value;
                OnPropertyChanged("Layers");
            }
        }
        public MapContentsTool()
            : base()
        {
            Type = MapToolType.MapContentsTool;
        }
    }
}
