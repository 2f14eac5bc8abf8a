namespace ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions
{
    #region

    using ESRI.ArcGIS.AppCore.Infrastructure.Common;
    using System;
    using System.Runtime.Serialization;

    #endregion

    [DataContract(Name = "customAction")]
    internal class CustomAction : FeatureAction, IJsonSerializable
    {
        private JsonObject _json;
        private IFeatureActionAdapter _adapter;

        public CustomAction()
        {
            Type = FeatureActionType.Custom;
        }
        public CustomAction(Object externalAction)
        {
            Type = FeatureActionType.Custom;
            Adapter = AdapterFactory.Instance.CreateFeatureAction(externalAction);
        }

        public IFeatureActionAdapter Adapter { get { return _adapter; }
            set
            {
                _adapter = value;
                TypeName = Adapter.Action.GetType().Name;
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
            Type type = Util.FindType(JsonUtil.GetChildValue(jsonObject, "customType").ToString());
            if (type != null)
            {
                object obj = Activator.CreateInstance(type);
                JsonObject o = (JsonObject)JsonUtil.GetChild(jsonObject, "customAction");
                if (o != null)
                {
                    serializer.LoadFromJson(obj, o);
                }
                Adapter = AdapterFactory.Instance.CreateFeatureAction(obj);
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
                jsonObject.AddChild("type", new JsonValue { Type = JsonValueType.String, Value = "customAction" });
                jsonObject.AddChild("customTypeName", new JsonValue { Type = JsonValueType.String, Value = TypeName });
                jsonObject.AddChild("customType", new JsonValue { Type = JsonValueType.String, Value = Adapter.Action.GetType().AssemblyQualifiedName });

                jsonObject.AddChild("customAction", serializer.SaveToJson(Adapter.Action));
                return jsonObject;
            }
        }
    }
}
