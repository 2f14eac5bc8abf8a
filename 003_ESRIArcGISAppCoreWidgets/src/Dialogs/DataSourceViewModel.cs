using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// View-Model wrapping a DataSource.
    /// </summary>
    internal class DataSourceViewModel : ViewModel
    {
        #region Construction

        /// <summary>
        /// Create a new view-model for the specified data source.
        /// </summary>
        /// <param name="dataSource">The DataSource.</param>
        public DataSourceViewModel(DataSource dataSource)
        {
            // The subscription keeps the icon in step with the data source's broken state; it is
            // never removed here, so the data source holds a reference to this view-model.
            DataSource = dataSource;
            DataSource.PropertyChanged += DataSource_PropertyChanged;
            // The name is cached so that Name can raise its own change notice; later changes made
            // directly on the data source are not picked up.
            _name = dataSource.Name;
        }

        private void DataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyNameIs(() => DataSource.IsBroken))
                NotifyPropertyChanged(() => Image);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the data source.
        /// </summary>
        public DataSource DataSource { get; private set; }


        private string _name;

        /// <summary>
        /// Gets or sets the name of the data source.
        /// </summary>
        public string Name
        {
            get { return _name; }
            // The data source is written only when the value actually changed, so setting the same
            // name again does not touch it.
            set { if (SetProperty(ref _name, value)) DataSource.Name = _name; }
        }

        /// <summary>
        /// Gets the image for display.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                // The broken state takes precedence over the type, so a broken feature service
                // shows the warning icon.
                if (DataSource.IsBroken)
                    return new BitmapImage(new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/Warning.png", UriKind.Relative));
                if (DataSource is FeatureServiceDataSource)
                    return new BitmapImage(new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/ServiceFeature16.png", UriKind.Relative));
                return new BitmapImage(new Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/CustomDataSource16.png", UriKind.Relative));
            }
        }

        /// <summary>
        /// Gets the url for the data source.
        /// </summary>
        public string Url
        {
            get
            {
                // Only feature service data sources have a link; every other kind yields null,
                // which turns CanViewUrl off.
                if (DataSource is FeatureServiceDataSource)
                {
                    // If we have an item id, navigate to the item in the browser.
                    FeatureServiceDataSource fdDs = DataSource as FeatureServiceDataSource;
                    // Without an item id the service's own REST url is used instead of the portal
                    // item page.
                    if (String.IsNullOrEmpty(fdDs.ServiceItemId))
                        return fdDs.Url;

                    // Open the service item in the browser.
                    return Portal.HomeUrl + "item.html" + "?id=" + fdDs.ServiceItemId;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets whether you can view the data sources url.
        /// </summary>
        public bool CanViewUrl
        {
            // This is recomputed from Url on each read and gets no change notice of its own.
            get { return !String.IsNullOrEmpty(Url); }
        }

        #endregion
    }
}
