/*
 * Holds a legend widget's settings, which are only the id of the map it is tied to, serialized as
 * mapId. The constructor sets the widget type and a localized default caption.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    [ExportWidget(DisplayName = "LegendWidgetName", Description = "LegendWidgetDescription", ImagePath = "legend32.png", MapRequired = true)]
    [DataContract(Name = "legendWidget")]  
    class LegendWidget : Widget
    {
        private string _mapId;
        public LegendWidget()
        {
            Type = WidgetType.LegendWidget;
            Caption = StringResources.NewLegend;
        }

        [DataMember(Name = "mapId")]
        public string MapId
        {
            get { return _mapId; }
            set { SetProperty(ref _mapId, value); }
        }
    }
}
