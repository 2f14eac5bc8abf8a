using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [DataContract]
    class LayerFilteringTool: MapTool
    {
        /// <summary>
        /// Replacing the list raises a change notification; changes inside the collection are
        /// signalled by the collection itself.
        /// </summary>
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

        public LayerFilteringTool()
            : base()
        {
            Type = MapToolType.LayerFilteringTool;
        }
    }
}
