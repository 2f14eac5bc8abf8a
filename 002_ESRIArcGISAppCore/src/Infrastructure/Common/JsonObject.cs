/*
 * Provides a thin view over the raw dictionaries the json serializer produces. JsonObject wraps
 * one dictionary without copying it, AddChild stores children unwrapped to their raw values, and
 * JsonUtil.GetChild rewraps a child on the way out: as a JsonObject for a nested dictionary, or as
 * a JsonValue for anything else.
 */
using System.Collections.Generic;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    public enum JsonValueType
    {
        Null,
        String,
        Number,
        Boolean
    }

    public class JsonValue
    {
        public JsonValueType Type { get; set; }
        public object Value { get; set; }
    }

    // A json object; its children are kept as read: dictionaries, object arrays and plain values.
    public class JsonObject
    {
        public JsonObject()
            : this(new Dictionary<string, object>())
        {
        }

        internal JsonObject(IDictionary<string, object> values)
        {
            Values = values;
        }

        internal IDictionary<string, object> Values { get; private set; }

        public void AddChild(string name, object child)
        {
            // A JsonValue is stored as its value and a JsonObject as its dictionary, so the store
            // only holds raw values; adding an existing name replaces the old entry.
            Values[name] = JsonUtil.Unwrap(child);
        }
    }

    public static class JsonUtil
    {
        public static object GetChild(JsonObject jsonObject, string name)
        {
            object child;
            if (!jsonObject.Values.TryGetValue(name, out child))
                return null;
            var dictionary = child as IDictionary<string, object>;
            // The returned JsonObject shares the child dictionary, so AddChild on it also changes
            // the parent's data. A missing name gives null, while a name present with a null value
            // comes back as a JsonValue of type Null.
            return dictionary != null ? (object)new JsonObject(dictionary) : new JsonValue { Type = TypeOf(child), Value = child };
        }

        public static object GetChildValue(JsonObject jsonObject, string name)
        {
            object child;
            return jsonObject.Values.TryGetValue(name, out child) ? child : null;
        }

        internal static object Unwrap(object child)
        {
            var value = child as JsonValue;
            if (value != null)
                return value.Value;
            var jsonObject = child as JsonObject;
            return jsonObject != null ? jsonObject.Values : child;
        }

        private static JsonValueType TypeOf(object value)
        {
            if (value == null)
                return JsonValueType.Null;
            if (value is string)
                return JsonValueType.String;
            return value is bool ? JsonValueType.Boolean : JsonValueType.Number;
        }
    }

    // A type that reads and writes its own json.
    public interface IJsonSerializable
    {
        void Load(JsonObject jsonObject, JsonSerializer serializer);
        JsonObject Save(JsonSerializer serializer);
    }
}
