using System;
using System.ComponentModel.Composition;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    [MetadataAttribute, AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    internal class ExportWidgetAttribute : ExportAttribute
    {
        private string _displayName;
        private string _description;
        private string _imagePath;

        public ExportWidgetAttribute()
            : base("ESRI.ArcGIS.OperationsDashboard.Widget")
        {
            DataSourceRequired = true;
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

        public bool DataSourceRequired { get; set; }

        public bool IsSingleton { get; set; }

        public bool MapRequired { get; set; }
    }
}
