using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector;
using System.ComponentModel;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// View model for the dialog that selects layers of a feature service.
    /// </summary>
    internal class FeatureServiceLayersDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// Initializes a new instance of the FeatureServiceLayersDialogViewModel class.
        /// </summary>
        /// <param name="service">The service to enumerate layers for to select.</param>
        public FeatureServiceLayersDialogViewModel(FeatureService service)
        {
            LayerContent = new DataSourceBrowserViewModel(service);
            LayerContent.PropertyChanged += LayerContent_PropertyChanged;
        }

        /// <summary>
        /// Gets the selectable layer content for display by this dialog.
        /// </summary>
        public DataSourceBrowserViewModel LayerContent { get; private set; }
        /// <summary>
        /// The Ok command is enabled only when at least one layer is selected.
        /// </summary>
        public override bool CanOk
        {
            get
            {
                // A null LayerContent or an empty selection keeps Ok disabled.
                if (LayerContent != null && LayerContent.SelectedLayers.Count > 0)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Called when a property of the LayerContent property has changed.
        /// </summary>
        private void LayerContent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to SelectedLayers can change CanOk, so other property changes are
            // ignored; without this notification the Ok button would not refresh after a
            // selection.
            if (e.PropertyNameIs(() => LayerContent.SelectedLayers))
                NotifyPropertyChanged(() => CanOk);
        }
    }
}
