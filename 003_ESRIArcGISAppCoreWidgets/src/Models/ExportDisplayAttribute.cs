using System;
using System.ComponentModel.Composition;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    /// <summary>
    /// What the widget and map tool exports show of their part: a display name and description
    /// given as resource keys, and an image file of the Resources/Images folder.
    /// </summary>
    [MetadataAttribute, AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    internal abstract class ExportDisplayAttribute : ExportAttribute
    {
        private string _displayName;
        private string _description;
        private string _imagePath;

        protected ExportDisplayAttribute(string contractName)
            : base(contractName)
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
