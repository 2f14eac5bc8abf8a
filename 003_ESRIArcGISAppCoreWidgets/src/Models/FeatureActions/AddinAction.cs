/*
 * A serializable feature action that points to an add-in by id and carries a free-form
 * configuration dictionary. Setting AddinId stores the id, then looks up the add-in's info through
 * the helper and keeps it in AddinInfo. Once that info exists, Caption returns the add-in's title
 * instead of the stored caption. The configuration is serialized as a JSON string through
 * JsonData: reading it serializes Configuration, and writing it parses the string back into
 * Configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions
{
    [DataContract(Name = "addinAction")]
    internal class AddinAction : FeatureAction
    {
        private string _addinId;
        private string _caption;
        private Dictionary<string, object> _configuration;

        public AddinAction()
        {
            this.Type = FeatureActionType.AddinAction;
        }
        [DataMember(Name = "caption")]
        public string Caption
        {
            get
            {
                // The stored caption is returned only when there is no add-in info, so setting
                // Caption does not change what a resolved add-in shows.
                if (this.AddinInfo == null)
                    return _caption;

                return this.AddinInfo.Title;
            }
            set
            {
                SetProperty(ref _caption, value, "Caption");
            }
        }

        [DataMember(Name = "addinId")]
        public string AddinId
        {
            set
            {
                SetProperty(ref _addinId, value, "AddinId");

                // update the addin info object
                this.AddinInfo = CrossPlatformAddInHelper.GetAddinInfo<FeatureActionAddinInfo>(_addinId);
            }
            get { return _addinId; }
        }

        [DataMember(Name = "configuration")]
        public string JsonData
        {
            get { return SerializeConfig(); }
            set { Configuration = DeSerializeConfig(value); }
        }

        public Dictionary<string, object> Configuration
        {
            get
            {
                // A null field returns a new empty dictionary that is not stored, so entries added
                // to that returned instance do not persist.
                if (_configuration == null)
                    return new Dictionary<string, object>();

                return _configuration;
            }
            set
            {
                SetProperty(ref _configuration, value, "Configuration");
            }
        }
        private string SerializeConfig()
        {
            // An empty configuration serializes to null rather than an empty JSON object.
            if (Configuration.Count <= 0)
                return null;

            JavaScriptSerializer javascript = new JavaScriptSerializer();
            string serializedResult = javascript.Serialize(Configuration);
            return serializedResult;
        }

        private Dictionary<string, object> DeSerializeConfig(string value)
        {
            if (string.IsNullOrEmpty(value))
                return new Dictionary<string, object>();

            JavaScriptSerializer javascript = new JavaScriptSerializer();
            return javascript.Deserialize(value, Configuration.GetType()) as Dictionary<string, object>;
        }

        /// <summary>
        /// Gets the addin info object with more details on the addin.
        /// </summary>
        public FeatureActionAddinInfo AddinInfo { get; private set; }
    }
}
