/*
 * Holds the dialog state for defining a layer filter as a query over one feature layer, chosen
 * from a list of layers. Both constructors pass the base a data source built from the given layer,
 * then call Initialize to turn off query parameters and select a starting layer. Changing the
 * selected layer while the query has criteria asks the user first. Each accepted change is passed
 * on to QueryDefinitionViewModel.FeatureLayer.
 */
using ESRI.ArcGIS.AppCore.Widgets.Dialogs;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.LayerFiltering.Config
{
    using Query = ESRI.ArcGIS.AppCore.Widgets.Models.Query;
    class LayerFilterDefinitionDialogViewModel : QueryDefinitionDialogViewModel
    {
        private Client.FeatureLayer _selectedFeatureLayer;

        public LayerFilterDefinitionDialogViewModel(IEnumerable<Client.FeatureLayer> featureLayers, Client.FeatureLayer featureLayer, Func<Client.FeatureLayer,string, bool> validateNameFunc, Func<Client.FeatureLayer,string, string> generateUniqueName) : 
            base(new FeatureLayerDataSource(featureLayer),validateNameFunc, generateUniqueName)
        {
            Initialize(featureLayers, featureLayer);
        }

        public LayerFilterDefinitionDialogViewModel(IEnumerable<Client.FeatureLayer> featureLayers, Client.FeatureLayer featureLayer, Query query, Func<Client.FeatureLayer,string, bool> validateNameFunc) : 
            base(new FeatureLayerDataSource(featureLayer), query, validateNameFunc)
        {
            Initialize(featureLayers, featureLayer);
        }

        private void Initialize(IEnumerable<Client.FeatureLayer> featureLayers, Client.FeatureLayer featureLayer)
        {
            // parameters are not supported in filtering queries
            QueryDefinitionViewModel.AllowParameters = false;

            FeatureLayers = new ObservableCollection<Client.FeatureLayer>(featureLayers);
            // A null layer falls back to the first one in the list, so First throws if the list is
            // also empty. The field is still null at this point, so the prompt in the setter is
            // skipped.
            SelectedFeatureLayer = featureLayer ?? FeatureLayers.First();
        }

        /// <summary>
        /// The collection of feature layers
        /// </summary>
        public ObservableCollection<Client.FeatureLayer> FeatureLayers { get; private set; }

        /// <summary>
        /// The currently selected feature layer
        /// </summary>
        public Client.FeatureLayer SelectedFeatureLayer
        {
            get { return _selectedFeatureLayer ; }
            set
            {
                // The prompt appears only for a real change away from an existing layer, and only
                // if the current query has criteria to lose.
                if (!ReferenceEquals(_selectedFeatureLayer, value) && _selectedFeatureLayer != null && QueryDefinitionViewModel.HasCriteria)
                {
                    if (AppCore.Infrastructure.Framework.DialogManager.ShowMessageBox(StringResources.QueryChangeLayerPrompt, StringResources.QueryChangeLayerCaption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // On Yes, the criteria are cleared and the code falls through to store the
                        // new layer.
                        ResetQuery();
                    }
                    else
                    {
                        // On No, the field still holds the old layer. The deferred callback raises
                        // change notices with null and then the old layer, so bound views read the
                        // value again and show the kept layer.
                        Widgets.Common.Util.DelayedCallback(0, () =>
                            {
                                var oldFeatureLayer = _selectedFeatureLayer;
                                _selectedFeatureLayer = null;
                                NotifyPropertyChanged(() => SelectedFeatureLayer);
                                _selectedFeatureLayer = oldFeatureLayer;
                                NotifyPropertyChanged(() => SelectedFeatureLayer);
                            });
                        return;                        
                    }
                }

                // SetProperty returns false when the value is unchanged, and then the query
                // definition is left alone.
                if (!SetProperty(ref _selectedFeatureLayer, value))
                    return;

                QueryDefinitionViewModel.FeatureLayer = value;
            }
        }
    }
}
