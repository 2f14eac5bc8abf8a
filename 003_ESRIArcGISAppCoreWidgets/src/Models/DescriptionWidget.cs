/*
 * Defines a widget whose only setting of its own is a description string, serialized as
 * "description". A new instance gets its widget type and a localized default caption.
 */
using System;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    [DataContract(Name = "descriptionWidget")]
    [ExportWidget(
        DisplayName = "DescriptionWidget",
        Description = "DescriptionWidgetDescription",
        ImagePath = "DescriptionWidget.png")]
    internal class DescriptionWidget : Widget
    {
        private string _description;

        public DescriptionWidget()
        {
            Type = WidgetType.DescriptionWidget;
            Caption = StringResources.NewDescriptionWidget;
        }

        [DataMember(Name = "description")]
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value, "Description"); }
        }
    }
}
