/*
 * Model for a widget that comes from an add-in: the add-in id, a description, a free-form
 * configuration and feature actions. Setting AddinId also looks up AddinInfo, so the info always
 * follows the id last set, including an id read from saved data. In memory the configuration is a
 * dictionary, and JsonData converts it to and from the one saved string. Clone builds a copy whose
 * dictionary can be edited on its own.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    [DataContract(Name = "addinWidget")]
    internal class AddinWidget : Widget
    {
        private string _addinId;
        private string _description;
        private Dictionary<string, object> _configuration;
        private List<FeatureAction> _featureActions;
        private FeatureAction _defaultFeatureAction;

        public AddinWidget()
        {
            Type = WidgetType.AddinWidget;
        }

        [DataMember(Name = "addinId")]
        public string AddinId
        {
            get { return _addinId; }
            set
            {
                SetProperty(ref _addinId, value, "AddinId");
                // AddinInfo has no data member of its own, so it is rebuilt here from the id each
                // time the id is set, after the field is updated.
                AddinInfo = CrossPlatformAddInHelper.GetAddinInfo<WidgetAddinInfo>(_addinId);
            }
        }

        public WidgetAddinInfo AddinInfo { get; private set; }

        [DataMember(Name = "description")]
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value, "Description"); }
        }

        // Saved as a JSON string; an empty configuration is written as null.
        [DataMember(Name = "configuration")]
        public string JsonData
        {
            // For example, a configuration with the key "zoom" set to 5 is written as {"zoom":5}.
            // Reading null or "" back gives an empty dictionary, so the empty case round-trips.
            get { return Configuration.Count > 0 ? new JavaScriptSerializer().Serialize(Configuration) : null; }
            set
            {
                Configuration = string.IsNullOrEmpty(value)
                    ? new Dictionary<string, object>()
                    : new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(value);
            }
        }

        public Dictionary<string, object> Configuration
        {
            // Created on first read, so callers and JsonData never see null, even after the
            // property was set to null.
            get { return _configuration ?? (_configuration = new Dictionary<string, object>()); }
            set { SetProperty(ref _configuration, value, "Configuration"); }
        }

        [DataMember(Name = "featureActions")]
        public List<FeatureAction> FeatureActions
        {
            get { return _featureActions; }
            set { SetProperty(ref _featureActions, value, "FeatureActions"); }
        }

        [DataMember(Name = "defaultFeatureAction")]
        public FeatureAction DefaultFeatureAction
        {
            get { return _defaultFeatureAction; }
            set { SetProperty(ref _defaultFeatureAction, value, "DefaultFeatureAction"); }
        }

        // The configuration is copied so that edits to the clone leave this widget unchanged.
        internal AddinWidget Clone()
        {
            return new AddinWidget
            {
                Id = Id,
                AddinId = AddinId,
                Caption = Caption,
                Description = Description,
                Configuration = new Dictionary<string, object>(Configuration),
                FeatureActions = FeatureActions,
                DefaultFeatureAction = DefaultFeatureAction
            };
        }
    }
}
