using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.FeaturePanels
{
    /// <summary>
    /// One feature shown by the feature details widget: its title, visible fields and media.
    /// </summary>
    internal class FeatureViewModel : ViewModel
    {
        private Graphic _feature;
        private string _title;
        private IList<KeyValuePair<string, object>> _fields;

        public FeatureViewModel(Graphic feature, DataSource dataSource, PopupInfo popupInfo)
        {
            Media = new MediaViewModel();
            UpdatePanels(feature, dataSource, popupInfo);
        }

        public string FearureId { get; private set; }

        public Graphic Feature
        {
            get { return _feature; }
            private set { SetProperty(ref _feature, value, "Feature"); }
        }

        public string Title
        {
            get { return _title; }
            private set { SetProperty(ref _title, value, "Title"); }
        }

        public IList<KeyValuePair<string, object>> Fields
        {
            get { return _fields; }
            private set { SetProperty(ref _fields, value, "Fields"); }
        }

        public MediaViewModel Media { get; private set; }

        public void UpdatePanels(Graphic feature, DataSource dataSource, PopupInfo popupInfo)
        {
            object id;
            FearureId = feature.Attributes.TryGetValue(dataSource.ObjectIdField, out id) && id != null ? id.ToString() : null;
            Feature = feature;
            Title = FillIn(popupInfo.Title, feature);
            Fields = (popupInfo.FieldInfos ?? Enumerable.Empty<FieldInfo>())
                .Where(f => f.Visible && feature.Attributes.ContainsKey(f.FieldName))
                .Select(f => new KeyValuePair<string, object>(f.Label ?? f.FieldName, feature.Attributes[f.FieldName]))
                .ToList();
            Media.Count = popupInfo.MediaInfos != null ? popupInfo.MediaInfos.Count() : 0;
        }

        // "{NAME}" placeholders are replaced by the feature's attribute values.
        internal static string FillIn(string text, Graphic feature)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            foreach (var attribute in feature.Attributes)
                text = text.Replace("{" + attribute.Key + "}", attribute.Value != null ? attribute.Value.ToString() : string.Empty);
            return text;
        }
    }

    /// <summary>
    /// The media elements of a feature's popup, shown one at a time.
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

        // An index past the last element shows the last one; with no media the index stays 0.
        public void ShowElement(int index)
        {
            CurrentIndex = Count == 0 ? 0 : System.Math.Max(0, System.Math.Min(index, Count - 1));
        }
    }
}
