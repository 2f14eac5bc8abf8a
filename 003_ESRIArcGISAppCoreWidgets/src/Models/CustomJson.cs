using System;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    /// <summary>
    /// How an add-in's object (a custom action, tool or widget) stands in a saved view: its type
    /// ("customType") and its state under the kind's own key, read back into a new object of that type.
    /// </summary>
    internal static class CustomJson
    {
        /// <summary>
        /// A new object of the saved type with its saved state; null when the type can't be found.
        /// </summary>
        public static object Read(JsonObject jsonObject, string kind, JsonSerializer serializer)
        {
            var typeName = JsonUtil.GetChildValue(jsonObject, "customType");
            Type type = typeName == null ? null : Util.FindType(typeName.ToString());
            if (type == null)
                return null;
            object obj = Activator.CreateInstance(type);
            var state = JsonUtil.GetChild(jsonObject, kind) as JsonObject;
            if (state != null)
                serializer.LoadFromJson(obj, state);
            return obj;
        }

        /// <summary>
        /// Adds the object's type and, when withState, its state to the saved json.
        /// </summary>
        public static void Write(JsonObject jsonObject, string kind, object obj, JsonSerializer serializer, bool withState = true)
        {
            jsonObject.AddChild("customType", new JsonValue { Type = JsonValueType.String, Value = obj.GetType().AssemblyQualifiedName });
            if (withState)
                jsonObject.AddChild(kind, serializer.SaveToJson(obj));
        }
    }
}
