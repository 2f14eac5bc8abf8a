/*
 * Describes an add-on item and resolves its paths. ProcessItem fills the identity fields from a
 * portal item or from a local manifest dictionary, then ProcessUrl makes the runtime, icon,
 * thumbnail and configuration paths absolute against the folder of the item URL. GetLocaleBasedUrl
 * then adds or rewrites locale and rtl query values from the current culture. BaseRuntimeInfo must
 * be set before ProcessItem runs, since ProcessUrl reads it; BaseConfigurationInfo may be null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Web;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    /// <summary>
    /// Only the four DataMember flags below are serialized; the identity and path fields are filled
    /// by ProcessItem. KnownType lets the serializer resolve the three listed subtypes.
    /// </summary>
    [DataContract]
    [KnownType(typeof(WidgetAddinInfo))]
    [KnownType(typeof(MapToolAddinInfo))]
    [KnownType(typeof(FeatureActionAddinInfo))]
    abstract class AddinInfo
    {
        public string ItemId { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public Uri Thumbnail { get; private set; }
        public CapabilityType Type { get; protected set; }
        public bool IsLocalItem { get; private set; }
        public bool IsReadOnly { get; internal set; }
        [DataMember(Name="useDataFromView")]
        public bool UseDataFromView { get; set; }
        [DataMember(Name = "usePortalServices")]
        public bool AccessPortalServices { get; set; }
        [DataMember(Name = "useExternalAGSServices")]
        public bool UseExternalAGSServices { get; set; }
        [DataMember(Name = "credits")]
        public string Credit { get; set; }

        /// <summary>
        /// The runtime section: ProcessUrl rewrites its Url and IconUrl in place, and throws if Url
        /// is null or empty.
        /// </summary>
        protected RuntimeInfo BaseRuntimeInfo { get; set; }
        /// <summary>
        /// The configuration section, which is optional; when it is null, ProcessUrl skips all
        /// configuration handling.
        /// </summary>
        protected ConfigurationInfo BaseConfigurationInfo { get; set; }

        internal void ProcessItem(PortalItemViewModel portalItem)
        {
            ItemId = portalItem.Id;
            Title = portalItem.Title;
            Description = portalItem.Description;
            Thumbnail = portalItem.Thumbnail;

            // A portal item passes no thumbnail path, so the portal's Thumbnail is kept; only a
            // null one is replaced by the built-in image.
            ProcessUrl(portalItem.Url, null);
        }

        internal void ProcessItem(string itemId, string url, Dictionary<string, object> json)
        {
            // Marking the item local keeps ProcessUrl from upgrading http to https.
            IsLocalItem = true;
            ItemId = itemId;
            // A missing key keeps the current value instead of clearing it.
            Title = (json.ContainsKey("title") ? json["title"].ToString(): Title);
            Description = (json.ContainsKey("description") ? json["description"].ToString() : Description);

            ProcessUrl(url, (json.ContainsKey("thumbnailPath") ? json["thumbnailPath"].ToString() : null));
        }

        private void ProcessUrl(string url, string thumbnail = null)
        {
            if (BaseConfigurationInfo != null)
            {
                // Turns an empty path into null, so the later IsNullOrEmpty check sees only one
                // form.
                BaseConfigurationInfo.Url = (string.IsNullOrEmpty(BaseConfigurationInfo.Url) ? null : BaseConfigurationInfo.Url);
            }
            BaseRuntimeInfo.Url = (string.IsNullOrEmpty(BaseRuntimeInfo.Url) ? null : BaseRuntimeInfo.Url);
            // A runtime path is required: an empty or missing one stops processing with
            // InvalidOperationException before any path is resolved.
            if (BaseRuntimeInfo.Url == null)
            {
                throw new InvalidOperationException();
            }
            if (!IsLocalItem && Portal.Instance.Url.StartsWith("https:") && url.StartsWith("http:"))
            {
                url = url.Replace("http:", "https:");
            }
            Uri itemUri = new Uri(url);
            Uri folderUri = new Uri(itemUri, ".");
            this.BaseRuntimeInfo.Url = GetLocaleBasedUrl(new Uri(folderUri, this.BaseRuntimeInfo.Url));
            if (thumbnail != null)
            {
                this.Thumbnail = new Uri(folderUri, thumbnail);
            }
            // Falls back to a resource image when neither the portal nor the manifest supplied a
            // thumbnail.
            if (this.Thumbnail == null)
            {
                this.Thumbnail = new Uri(@"/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/customExtension16.png", UriKind.RelativeOrAbsolute);
            }
            // A relative icon path resolves against the same folder, and an absolute one keeps its
            // location. An empty icon path gets the same resource image as the thumbnail.
            if (!string.IsNullOrEmpty(this.BaseRuntimeInfo.IconUrl))
            {
                this.BaseRuntimeInfo.IconUrl = new Uri(folderUri, this.BaseRuntimeInfo.IconUrl).ToString();
            }
            else
            {
                this.BaseRuntimeInfo.IconUrl = @"/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/customExtension16.png";
            }
            if (this.BaseConfigurationInfo == null)
            {
                return;
            }
            // Only a non-empty configuration path is resolved and localised; a null path stays
            // null.
            if (!string.IsNullOrEmpty(this.BaseConfigurationInfo.Url))
            {
                this.BaseConfigurationInfo.Url = this.GetLocaleBasedUrl(new Uri(folderUri, this.BaseConfigurationInfo.Url));
            }
        }

        /// <summary>
        /// Returns the scheme, host and path of uri, taken from GetLeftPart so any fragment is
        /// dropped. The query gets locale set to the current culture name and rtl when the culture
        /// is right-to-left, and other query values keep their order.
        /// </summary>
        private string GetLocaleBasedUrl(Uri uri)
        {
            string result;
            if (string.IsNullOrEmpty(uri.Query))
            {
                result = string.Format("{0}?locale={1}", uri.GetLeftPart(UriPartial.Path), System.Globalization.CultureInfo.CurrentCulture.Name);
                if (System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft)
                {
                    result = string.Format("{0}&rtl={1}", result, System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft.ToString().ToLower());
                }
                return result;
            }
            // Existing locale and rtl keys are matched case-insensitively and overwritten, so
            // ?v=2&LOCALE=fr in en-US gives ?v=2&LOCALE=en-US.
            System.Collections.Specialized.NameValueCollection nameValueCollection = HttpUtility.ParseQueryString(uri.Query);
            string query = default(string);
            foreach (string key in nameValueCollection.AllKeys)
            {
                if (key != null && key.ToLower() == "locale")
                {
                    nameValueCollection[key] = System.Globalization.CultureInfo.CurrentCulture.Name;
                }
                if (key != null && key.ToLower() == "rtl")
                {
                    nameValueCollection[key] = System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft.ToString().ToLower();
                }
                // A value without a name, such as flag in ?flag, has a null key and is written
                // back bare.
                string pair = (key == null ? nameValueCollection[key] : string.Format("{0}={1}", key, nameValueCollection[key]));
                if (query != null)
                {
                    query = string.Format("{0}&{1}", query, pair);
                }
                else
                {
                    query = pair;
                }
            }
            // Adds locale when no pair contains locale=, so ?v=2 in en-US ends as
            // ?v=2&locale=en-US. rtl is appended only for right-to-left cultures.
            if (!query.Contains("locale="))
            {
                query = string.Format("{0}&locale={1}", query, System.Globalization.CultureInfo.CurrentCulture.Name);
            }
            if (!query.Contains("rtl=") && System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft)
            {
                query = string.Format("{0}&rtl={1}", query, System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft.ToString().ToLower());
            }
            return string.Format("{0}?{1}", uri.GetLeftPart(UriPartial.Path), query);
        }

    }

    /// <summary>
    /// The runtime section of the manifest, holding path and iconPath; both are relative until
    /// ProcessUrl resolves them against the item folder.
    /// </summary>
    [DataContract]
    [KnownType(typeof(MapToolRuntimeInfo))]
    class RuntimeInfo
    {
        [DataMember(Name="iconPath")]
        public string IconUrl { get; set; }
        [DataMember(Name="path")]
        public string Url { get; set; }
    }

    [DataContract]
    class MapToolRuntimeInfo : RuntimeInfo
    {
        [DataMember(Name="viewType")]
        public MapToolViewType ViewType { get; set; }
    }

    /// <summary>
    /// The configuration section, whose path ProcessUrl resolves and localises in the same way as
    /// the runtime path.
    /// </summary>
    [DataContract]
    [KnownType(typeof(WidgetConfigurationInfo))]
    class ConfigurationInfo
    {
        [DataMember(Name="path")]
        public string Url { get; set; }
    }

    [DataContract]
    class WidgetConfigurationInfo : ConfigurationInfo
    {
        [DataMember(Name = "requireDataSource")]
        public bool RequireDataSource { get; set; }
        [DataMember(Name = "requireMapWidget")]
        public bool RequireMapWidget { get; set; }
        [DataMember(Name = "supportFeatureActions")]
        public bool SupportFeatureActions { get; set; }
        [DataMember(Name = "supportDefaultFeatureAction")]
        public bool SupportDefaultFeatureAction { get; set; }
        [DataMember(Name = "showDescriptionInput")]
        public bool RequireDescription { get; set; }
    }

    [DataContract]
    class FeatureActionRuntimeInfo : RuntimeInfo
    {
        [DataMember(Name = "supportedGeometryTypes")]
        public string[] SupportedGeometryTypes { get; set; }
        [DataMember(Name="supportMultiFeatures")]
        public bool SupportMultiFeatures { get; set; }
    }
}
