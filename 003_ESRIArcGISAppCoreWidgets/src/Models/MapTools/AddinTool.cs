/*
 * A map tool that stands for an add-on. Setting AddinId looks up its MapToolAddinInfo through
 * CrossPlatformAddInHelper, and Caption then reports that item's Title. The add-on's settings live
 * in Configuration and are saved as a JSON string through JsonData, which serializes and parses
 * them with JavaScriptSerializer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [DataContract(Name = "addinTool")]
    internal class AddinTool : MapTool
    {
        private string _addinId;
        private string _caption;
        private Dictionary<string, object> _configuration;

        /// <summary>
        /// Sets Type to AddinTool so saved settings record this tool as coming from an add-on.
        /// </summary>
        public AddinTool()
        {
            Type = MapToolType.AddinTool;
        }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>The caption.</value>
        [DataMember(Name = "caption")]
        public string Caption {
            get
            {
                // Falls back to the stored caption only when no add-on info was found; while
                // AddinInfo is set, the setter never changes the caption that is returned.
                if (AddinInfo == null)
                {
                    return _caption;
                }

                return AddinInfo.Title;
            }
            set
            {
                SetProperty(ref _caption, value);
            }
        }

        /// <summary>
        /// Gets or sets the addin id.
        /// </summary>
        /// <value>The addin id.</value>
        [DataMember(Name = "addinId")]
        public string AddinId
        {
            get { return _addinId; }
            set
            {
                SetProperty(ref _addinId, value);
                // Runs on every set, including during deserialization, so AddinInfo follows the
                // id.
                AddinInfo = CrossPlatformAddInHelper.GetAddinInfo<MapToolAddinInfo>(_addinId);
            }
        }

        /// <summary>
        /// Gets or sets the json data.
        /// </summary>
        /// <value>The json data.</value>
        [DataMember(Name = "configuration")]
        public string JsonData
        {
            get
            {
                return SerializeConfig();
            }
            set
            {
                Configuration = DeSerializeConfig(value);
            }
        }

        public Dictionary<string, object> Configuration
        {
            // When nothing has been assigned, each get returns a new empty dictionary that is not
            // stored, so entries are kept only by assigning a dictionary.
            get { return _configuration ?? new Dictionary<string, object>(); }
            set { SetProperty(ref _configuration, value); }
        }

        private string SerializeConfig()
        {
            // An empty configuration is saved as null rather than {}.
            if (Configuration.Count <= 0)
            {
                return null;
            }

            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(Configuration);
        }

        private Dictionary<string, object> DeSerializeConfig(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // A null or empty string gives an empty dictionary; any other string is parsed
                // into a Dictionary<string, object>.
                return new Dictionary<string, object>();
            }

            var serializer = new JavaScriptSerializer();
            return serializer.Deserialize(value, Configuration.GetType()) as Dictionary<string, object>;
        }
        
        public MapToolAddinInfo AddinInfo { get; private set; }
        /// <summary>
        /// State is not a DataMember, so it is not saved with the tool.
        /// </summary>
        public Dictionary<string, object> State { get; set; }
    }
}
