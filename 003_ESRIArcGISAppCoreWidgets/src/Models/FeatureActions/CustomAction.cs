/*
 * Wraps an external action object as a custom feature action by passing it to the shared adapter
 * factory and recording the object's runtime type name. Load keeps the raw JSON, reads
 * customTypeName and, only when the customAction payload deserializes to an object, builds an
 * adapter from it. Save writes type, customTypeName and the payload back. When no adapter exists,
 * Save returns the JSON kept by Load, so an action that could not be rebuilt round-trips
 * unchanged.
 */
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
        /// <summary>
        /// Raw JSON from the last Load, returned as is by Save when there is no adapter.
        /// </summary>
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
                // Assigning an adapter replaces any name read by Load with the short class name of
                // the wrapped object.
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
            object obj = CustomJson.Read(jsonObject, "customAction", serializer);
            if (obj != null)
            {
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
                CustomJson.Write(jsonObject, "customAction", Adapter.Action, serializer);
                return jsonObject;
            }
        }
    }
}
