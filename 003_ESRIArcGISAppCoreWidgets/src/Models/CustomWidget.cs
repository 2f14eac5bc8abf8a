using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    /// <summary>
    /// An add-in's widget. Saved as CustomAction saves its action: the add-in type and the state
    /// of the add-in object (its data members), from which Load builds the object and its adapter
    /// again.
    /// </summary>
    [DataContract(Name = "customWidget")]
    internal class CustomWidget : Widget, IJsonSerializable
    {
        private JsonObject _json;
        private object _externalWidget;

        public CustomWidget()
        {
            Type = WidgetType.CustomWidget;
        }

        public CustomWidget(object externalWidget)
            : this()
        {
            _externalWidget = externalWidget;
            Adapter = AdapterFactory.Instance.CreateWidget(externalWidget);
            Caption = Adapter.Caption;
        }

        public IWidgetAdapter Adapter { get; private set; }

        public void Load(JsonObject jsonObject, JsonSerializer serializer)
        {
            _json = jsonObject;
            Id = (string)JsonUtil.GetChildValue(jsonObject, "id");
            Caption = (string)JsonUtil.GetChildValue(jsonObject, "caption");
            _externalWidget = CustomJson.Read(jsonObject, "customWidget", serializer);
            if (_externalWidget == null)
                return;
            Adapter = AdapterFactory.Instance.CreateWidget(_externalWidget);
            if (Adapter != null)
                Adapter.Caption = Caption;
        }

        public JsonObject Save(JsonSerializer serializer)
        {
            // Without an adapter (its add-in is missing) the widget is written back as it was read.
            if (Adapter == null)
                return _json;
            JsonObject jsonObject = new JsonObject();
            jsonObject.AddChild("type", new JsonValue { Type = JsonValueType.String, Value = "customWidget" });
            jsonObject.AddChild("id", new JsonValue { Type = JsonValueType.String, Value = Id });
            jsonObject.AddChild("caption", new JsonValue { Type = JsonValueType.String, Value = Caption });
            // The state kept is the add-in's data members; a widget that declares no data contract
            // (a control's own properties are no state to keep) is saved without any.
            CustomJson.Write(jsonObject, "customWidget", _externalWidget, serializer,
                _externalWidget.GetType().IsDefined(typeof(DataContractAttribute), true));
            return jsonObject;
        }
    }
}
