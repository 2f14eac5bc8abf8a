/*
 * Models the application properties stored in a web map and reads them from it. FromWebMap takes
 * the map's "applicationProperties" custom property, writes it back to JSON and reads that into
 * these data-contract types, so the DataMember names must match the JSON keys. When the map, the
 * property or the result is missing, a default instance is returned. Its constructors create a
 * viewing section with a search tool.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Resources.Localization;
using ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Webmap.Models
{
    [DataContract(Name = "applicationProperties")]
    internal class ApplicationProperties
    {
        public ApplicationProperties()
        {
            ViewingProperties = new ViewingProperties();
        }

        [DataMember(Name = "viewing")]
        public ViewingProperties ViewingProperties { get; set; }

        // True when the basemap is explicitly turned off, so none is picked for the map; null when
        // not said.
        [DataMember(Name = "turnOffBasemap")]
        public bool? TurnOffBasemap { get; set; }

        /// <summary>
        /// Converts an object to a new instance based on the webmap's application properties
        /// </summary>
        /// <param name="webmap"></param>
        /// <returns></returns>
        public static ApplicationProperties FromWebMap(WebMap webmap)
        {
            if (webmap == null)
            {
                return new ApplicationProperties();
            }

            // A property of any type other than a dictionary is treated the same as a missing one.
            Dictionary<string, object> dic = webmap.GetCustomProperty("applicationProperties") as Dictionary<string, object>;
            ApplicationProperties applicationProperties = null;

            if (dic != null)
            {
                // Round-tripping through JSON lets the contract attributes map the loosely typed
                // dictionary onto typed members.
                string jsonString = WebUtil.SaveObject(dic); 
                applicationProperties = WebUtil.ReadObject<ApplicationProperties>(jsonString);
            }
            
            return applicationProperties ?? new ApplicationProperties();
        }
    }

    #region ViewingProperties

    [DataContract]
    internal class ViewingProperties
    {
        public ViewingProperties()
        {
            SearchTool = new SearchTool();
        }
        [DataMember(Name = "search")]
        public SearchTool SearchTool { get; set; }
    }

    #endregion

    #region MapTool

    /// <summary>
    /// Shared base for map tools, giving each the "enabled" flag; being abstract, it is only
    /// created through a subclass such as SearchTool.
    /// </summary>
    [DataContract]
    internal abstract class MapTool
    {
        protected MapTool() {}

        [DataMember(Name = "enabled")]
        public bool IsEnabled { get; set; }
    }

    #endregion

    #region SearchTool

    [DataContract(Name = "search")]
    internal class SearchTool : MapTool
    {
        public SearchTool()
        {
            // The default array has one element at its type's default value, and the hint falls
            // back to the localized search text.
            CoordinateNotations = new CoordinateNotationType[1];
            HintText = StringResources.SearchMapHint;
        }

        [DataMember(Name = "hintText")]
        public string HintText { get; set; }

        [DataMember(Name = "disablePlaceFinder")]
        public bool DisablePlaceFinder { get; set; }


        [DataMember(Name = "coordinateNotations")]
        public CoordinateNotationType[] CoordinateNotations { get; set; }

        [DataMember(Name = "layers")]
        public SearchLayer[] Layers { get; set; }
    }

    #endregion
}
