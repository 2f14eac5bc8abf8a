using System;
using System.ComponentModel.Composition;
using System.Text;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions
{
    /// <summary>
    /// An attribute that allows the classification of each FeatureAction.
    /// </summary>
    [MetadataAttribute, AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    internal class ExportFeatureActionAttribute : ExportAttribute
    {
        /// <summary>
        /// Creates a new instance of the attribute.
        /// </summary>
        public ExportFeatureActionAttribute()
            : base("ESRI.ArcGIS.OperationsDashboard.FeatureAction")
        {
        }

        /// <summary>
        /// Gets or sets the display name of the feature action.
        /// This name is shown to the user.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                // The value given is a resource key. Either it is resolved to localized text for
                // the current culture, or null comes back when the key is missing.
                _displayName = StringResources.ResourceManager.GetString(value, StringResources.Culture);
            }
        }
        private string _displayName;

        /// <summary>
        /// Gets or sets the description of the feature action.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                // As with DisplayName, the value is a resource key, so an unknown key leaves
                // Description null.
                _description = StringResources.ResourceManager.GetString(value, StringResources.Culture);
            }
        }
        private string _description;

        /// <summary>
        /// Gets or sets the image path.
        /// </summary>
        public string ImagePath
        {
            get
            {
                return _imagePath;
            }
            set
            {
                // Only a file name is expected; it is turned into a pack URI under this assembly's
                // Resources/Images folder.
                _imagePath = "/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/" + value;
            }
        }
        private string _imagePath;
    }
}
