using System;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [DataContract]
    class AddinTool : MapTool
    {
        /// <summary>
        /// Sets Type to Addin so saved settings record this tool as coming from an add-on.
        /// </summary>
        public AddinTool()
        {
            Type = MapToolType.Addin;
        }
    }
}
