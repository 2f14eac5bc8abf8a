/*
 * Validates a user-typed ArcGIS REST url for the add-feature-data-source dialog and turns it into
 * either a single sublayer data source or a browsable list of a service's layers. Editing Url
 * resets the validation state. ValidateUrl then checks the format, queries the service
 * asynchronously, rejects servers older than 10.1, and fills either DataSource or LayerContent.
 * The three-state IsUrlValid drives CanOk, CanValidateUrl and, through IDataErrorInfo, the error
 * text shown against Url.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// View-Model for the AddFeatureDataSourceDialog.
    /// </summary>
    internal class AddFeatureDataSourceDialogViewModel : DialogViewModel, IDataErrorInfo
    {
        #region Public Properties

        private string _url;

        /// <summary>
        /// Gets or sets the url to a Feature Layer Service that has Editing enabled.
        /// </summary>
        public string Url
        {
            get { return _url; }
            set
            {
                // Only a real change resets state: it hides the layer list, clears the old-version
                // flag and sets validity back to unknown (null), so the user must validate again
                // before Ok is enabled.
                if (SetProperty(ref _url, value))
                {
                    ShowLayers = false;
                    IsValidServerVersion = true;
                    IsUrlValid = null;
                    NotifyPropertyChanged(() => CanValidateUrl);
                }
            }
        }

        private bool _isBusy;

        /// <summary>
        /// Gets whether a process is busy.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            private set { SetProperty(ref _isBusy, value); }
        }

        private bool _showLayers;

        /// <summary>
        /// Gets whether to show the layer dialog.
        /// </summary>
        public bool ShowLayers
        {
            get { return _showLayers; }
            private set { SetProperty(ref _showLayers, value); }
        }

        private DataSourceBrowserViewModel _layerContent;

        /// <summary>        
        /// View-Model for the Data Source Browser.
        /// </summary>
        public DataSourceBrowserViewModel LayerContent
        {
            get { return _layerContent; }
            set { SetProperty(ref _layerContent, value); }
        }

        /// <summary>
        /// Gets whether the Ok button is enabled.
        /// </summary>
        public override bool CanOk
        {
            get
            {
                // Ok needs a confirmed url plus either a sublayer data source or at least one
                // layer picked in the browser; a null validity (not yet checked) counts as not
                // valid.
                return IsUrlValid == true &&
                       (DataSource != null || (LayerContent != null && LayerContent.SelectedLayers.Count > 0));
            }
        }

        private FeatureServiceDataSource _dataSource;

        /// <summary>
        /// Gets the data source created in response to a valid url.
        /// </summary>
        public FeatureServiceDataSource DataSource
        {
            get { return _dataSource; }
        }

        /// <summary>
        /// Gets whether a url can be validated.
        /// </summary>
        public bool CanValidateUrl
        {
            // Once a url is confirmed valid, validation is disabled until Url changes, because the
            // Url setter puts IsUrlValid back to null.
            get { return !String.IsNullOrEmpty(Url) && IsUrlValid != true; }
        }

        /// <summary>
        /// DataSource and LayerContent are cleared first, so a failed attempt leaves nothing stale
        /// for CanOk to accept. Every return after IsBusy is set also clears IsBusy.
        /// </summary>
        public async void ValidateUrl()
        {
            // Initialize state.
            _dataSource = null;
            IsValidServerVersion = true;
            ShowLayers = false;
            // The old browser is unhooked before it is dropped, so its selection changes no longer
            // raise CanOk on this dialog.
            if (LayerContent != null)
                LayerContent.PropertyChanged -= LayerContent_PropertyChanged;
            LayerContent = null;

            // Normalize url.
            Url = Url.Trim();
            string url = Url.TrimEnd('/').ToLower();
            url.Replace('\\', '/');

            // If url is not in valid format, don't check further.
            if (!IsArcGISServerUrl(url))
            {
                IsUrlValid = false;
                NotifyPropertyChanged(() => Url);
                return;
            }

            // Set busy and process url.
            IsBusy = true;

            // Url to sublayer of a feature service.
            if (FeatureService.IsSublayerUrl(url))
            {
                // On the sublayer path, Initialize reporting false marks the url invalid with the
                // generic message.
                var ds = new FeatureServiceDataSource();
                var isValidUrl = await ds.Initialize(Url);
                if (!isValidUrl)
                {
                    IsUrlValid = false;
                    IsBusy = false;
                    return;
                }

                // Don't support pre v10.1 DataSources
                if (ds.FeatureLayer.Version < 10.1)
                {
                    IsValidServerVersion = false;
                    IsUrlValid = false;
                    IsBusy = false;
                    return;
                }

                // The new data source takes the layer's own name from its layer info.
                ds.Name = ds.FeatureLayer.LayerInfo.Name;
                _dataSource = ds;
                IsUrlValid = true;
            }
            else
            {
                // Url to a feature service.
                var fsInfo = await FeatureService.GetServiceInfo(Url);
                // A null service info ends validation as invalid, with the generic message.
                if (fsInfo == null)
                {
                    IsUrlValid = false;
                    IsBusy = false;
                    return;
                }

                // Don't support pre v10.1 DataSources
                if (fsInfo.Version < 10.1)
                {
                    IsValidServerVersion = false;
                    IsUrlValid = false;
                    IsBusy = false;
                    return;
                }

                LayerContent = new DataSourceBrowserViewModel(fsInfo);
                // CanOk depends on the browser's selection, so the dialog listens for
                // SelectedLayers changes from here on.
                LayerContent.PropertyChanged += LayerContent_PropertyChanged;
                ShowLayers = true;
                IsUrlValid = true;
            }

            // End busy.
            IsBusy = false;
        }

        private void LayerContent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyNameIs(() => LayerContent.SelectedLayers))
                NotifyPropertyChanged(() => CanOk);
        }

        #endregion

        #region Internal Properties

        private bool? _isUrlValid;

        private bool? IsUrlValid
        {
            get { return _isUrlValid; }
            set
            {
                // There is no equality check, so every assignment raises notifications. Url is
                // included so bound validation re-reads the IDataErrorInfo indexer and shows or
                // clears the error.
                _isUrlValid = value;

                NotifyPropertyChanged(() => Url);
                NotifyPropertyChanged(() => CanValidateUrl);
                NotifyPropertyChanged(() => CanOk);
            }
        }

        /// <summary>
        /// This is read only when IsUrlValid is false, to pick between the two error messages.
        /// </summary>
        private bool IsValidServerVersion { get; set; }


        #endregion

        #region Private Methods

        private static bool IsArcGISServerUrl(string url)
        {
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                    return url.Contains("/rest/services");
            return false;
        }

        #endregion

        #region IDataErrorInfo Members

        public string Error
        {
            // No object-level error is reported; errors come only per property through the
            // indexer.
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                // Only Url can carry an error, and only when validity is explicitly false, so an
                // unchecked url shows none.
                if (columnName == "Url" && IsUrlValid == false)
                {
                    if (IsValidServerVersion)
                        return StringResources.InvalidServiceUrl;
                    return StringResources.InvalidServicePreTenOne;
                }
                return null;
            }
        }

        #endregion
    }
}
