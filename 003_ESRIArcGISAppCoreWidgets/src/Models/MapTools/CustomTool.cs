using System;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.MapTools
{
    /// <summary>
    /// A map tool of an add-in, held through its adapter. It is saved and rebuilt the way a
    /// CustomWidget is: its type name, its type, and the tool object's data members.
    /// </summary>
    [DataContract(Name = "customTool")]
    internal class CustomTool : MapTool, IJsonSerializable
    {
        private JsonObject _json;
        private IMapToolAdapter _adapter;

        public CustomTool()
        {
            Type = MapToolType.CustomTool;
        }

        public CustomTool(Object externalTool)
        {
            Type = MapToolType.CustomTool;
            Adapter = AdapterFactory.Instance.CreateMapTool(externalTool);
        }

        // The add-in's tool object is the element its adapter puts on the toolbar.
        public IMapToolAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                _adapter = value;
                TypeName = Adapter.Visual.GetType().Name;
            }
        }

        public string TypeName
        {
            get;
            private set;
        }

        public void Load(JsonObject jsonObject, JsonSerializer serializer)
        {
            _json = jsonObject;
            TypeName = JsonUtil.GetChildValue(jsonObject, "customTypeName").ToString();
            object obj = CustomJson.Read(jsonObject, "customTool", serializer);
            if (obj != null)
            {
                Adapter = AdapterFactory.Instance.CreateMapTool(obj);
            }
        }

        public JsonObject Save(JsonSerializer serializer)
        {
            if (Adapter == null)
            {
                return _json;
            }
            else
            {
                JsonObject jsonObject = new JsonObject();
                jsonObject.AddChild("type", new JsonValue { Type = JsonValueType.String, Value = "customTool" });
                jsonObject.AddChild("customTypeName", new JsonValue { Type = JsonValueType.String, Value = TypeName });
                // The tool is a control: a tool that declares no data contract is saved without state.
                CustomJson.Write(jsonObject, "customTool", Adapter.Visual, serializer,
                    Adapter.Visual.GetType().IsDefined(typeof(DataContractAttribute), true));
                return jsonObject;
            }
        }
    }
}
