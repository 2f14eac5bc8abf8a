/*
 * Turns a feature service's layer list into selectable items and keeps SelectedLayers in step with
 * their check state. Only leaf layers become items, and each wraps a FeatureLayer aimed at its own
 * sublayer URL. Every item's PropertyChanged is watched, so toggling IsSelected adds the item to
 * SelectedLayers or removes it, in the order the user picks them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Lists the layers of a service to choose from; group layers are not offered.
    /// </summary>
    internal class DataSourceBrowserViewModel : ViewModel
    {
        public DataSourceBrowserViewModel(FeatureService service)
        {
            // A null or empty SubLayerIds marks a leaf. For example, a group layer with ids [1, 2]
            // is dropped, while its children 1 and 2 stay if they have no sublayers of their own.
            Layers = service.Layers
                .Where(layer => layer.SubLayerIds == null || layer.SubLayerIds.Length == 0)
                .Select(layer => new FeatureServiceDataLayerViewModel(FeatureService.BuildSublayerUrl(service.Url, layer.Id), layer.Name))
                .ToList();
            foreach (var layer in Layers)
                layer.PropertyChanged += Layer_PropertyChanged;
            // Starts empty because every item starts with IsSelected false.
            SelectedLayers = new ObservableCollection<FeatureServiceDataLayerViewModel>();
        }

        public IList<FeatureServiceDataLayerViewModel> Layers { get; private set; }

        public ObservableCollection<FeatureServiceDataLayerViewModel> SelectedLayers { get; private set; }

        private void Layer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var layer = (FeatureServiceDataLayerViewModel)sender;
            if (e.PropertyName != "IsSelected")
                return;
            // Adds on true and removes on false, so SelectedLayers keeps click order rather than
            // service order.
            if (layer.IsSelected)
                SelectedLayers.Add(layer);
            else
                SelectedLayers.Remove(layer);
            // Raised in addition to the collection's own change events, so bindings to the
            // property as a whole are refreshed too.
            OnPropertyChanged("SelectedLayers");
        }
    }

    internal class FeatureServiceDataLayerViewModel : ViewModel
    {
        private bool _isSelected;

        /// <summary>
        /// The FeatureLayer is created here but only given its URL and display name; nothing here
        /// loads it.
        /// </summary>
        public FeatureServiceDataLayerViewModel(string url, string name)
        {
            Name = name;
            FeatureLayer = new FeatureLayer { Url = url, DisplayName = name };
        }

        public string Name { get; private set; }

        public FeatureLayer FeatureLayer { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value, "IsSelected"); }
        }
    }
}
