using System;
using System.ComponentModel.Composition;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    [MetadataAttribute, AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    internal class ExportMapToolAttribute : ExportAttribute
    {
        private string _displayName;
        private string _description;
        private string _imagePath;

        public ExportMapToolAttribute()
            : base("ESRI.ArcGIS.OperationsDashboard.MapTool")
        {
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = StringResources.ResourceManager.GetString(value, StringResources.Culture); }
        }

        public string Description
        {
            get { return _description; }
            set { _description = StringResources.ResourceManager.GetString(value, StringResources.Culture); }
        }

        public string ImagePath
        {
            get { return _imagePath; }
            set { _imagePath = "/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/" + value; }
        }
    }
}
