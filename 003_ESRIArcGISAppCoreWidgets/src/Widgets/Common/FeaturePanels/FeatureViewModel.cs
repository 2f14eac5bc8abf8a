using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.FeaturePanels
{
    /// <summary>
    /// One feature shown in a details panel, with the media its popup describes.
    /// </summary>
    internal class FeatureViewModel : ViewModel
    {
        private Graphic _feature;
        private DataSource _dataSource;

        public FeatureViewModel(Graphic feature, DataSource dataSource, PopupInfo popupInfo)
        {
            Media = new MediaViewModel();
            UpdatePanels(feature, dataSource, popupInfo);
        }

        public Graphic Feature
        {
            get { return _feature; }
            private set { SetProperty(ref _feature, value, "Feature"); }
        }

        public PopupInfo PopupInfo { get; private set; }

        /// <summary>
        /// The object id of the feature, as text.
        /// </summary>
        public string FeatureId
        {
            get
            {
                object id;
                return Feature.Attributes.TryGetValue(_dataSource.ObjectIdField, out id) && id != null ? id.ToString() : null;
            }
        }

        public MediaViewModel Media { get; private set; }

        public void UpdatePanels(Graphic feature, DataSource dataSource, PopupInfo popupInfo)
        {
            _dataSource = dataSource;
            PopupInfo = popupInfo;
            Feature = feature;
            Media.Count = popupInfo.MediaInfos == null ? 0 : popupInfo.MediaInfos.Count();
            Media.ShowElement(Media.CurrentIndex);
        }
    }

    /// <summary>
    /// Which of a feature's media elements is shown.
    /// </summary>
    internal class MediaViewModel : ViewModel
    {
        private int _currentIndex;

        public int Count { get; set; }

        public int CurrentIndex
        {
            get { return _currentIndex; }
            private set { SetProperty(ref _currentIndex, value, "CurrentIndex"); }
        }

        // An index past the last element shows the last one; with no media it stays 0.
        public void ShowElement(int index)
        {
            CurrentIndex = Count == 0 ? 0 : System.Math.Max(0, System.Math.Min(index, Count - 1));
        }
    }
}
