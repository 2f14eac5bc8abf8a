using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    [DataContract(Name = "customWidget")]
    internal class CustomWidget : Widget
    {
        public CustomWidget()
        {
            Type = WidgetType.CustomWidget;
        }

        public CustomWidget(object externalWidget)
            : this()
        {
            Adapter = AdapterFactory.Instance.CreateWidget(externalWidget);
            Caption = Adapter.Caption;
        }

        public IWidgetAdapter Adapter { get; private set; }
    }
}
