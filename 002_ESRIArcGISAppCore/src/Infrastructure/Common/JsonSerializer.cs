/*
 * Converts between .NET objects and the plain form JavaScriptSerializer reads and writes:
 * dictionaries for json objects, lists for arrays, and primitive values. Read and Write first try
 * the registered converters, then a fixed chain of type checks. For ordinary objects they walk the
 * members found by Members, which caches them per type in a static map shared by every serializer.
 * On reading, ResolveType picks a concrete class from the KnownType graph, and Create builds it
 * before Fill or the type's own Load sets its members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    // Reads and writes one type's json in place of the serializer's own rules.
    public abstract class JsonTypeConverter
    {
        public abstract bool CanConvert(Type type);
        public abstract object Read(object json, Type type, JsonSerializer serializer);
        public abstract object Write(object value, JsonSerializer serializer);
    }

    // Json by data contract: [DataMember] names (public read/write properties on a type without
    // any), [EnumMember] values, and the KnownType whose contract name equals the json "type".
    // A [DataContract] type is made without running its constructor.
    public class JsonSerializer
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Each serializer has its own list. Read and Write use the first converter, in list order,
        /// whose CanConvert accepts the type, ahead of every built-in rule.
        /// </summary>
        private readonly List<JsonTypeConverter> _typeConverters = new List<JsonTypeConverter>();

        public IList<JsonTypeConverter> TypeConverters { get { return _typeConverters; } }

        public T LoadObject<T>(Stream stream)
        {
            // Disposing the reader also closes the caller's stream.
            using (var reader = new StreamReader(stream))
                return LoadObject<T>(reader.ReadToEnd());
        }

        public T LoadObject<T>(string json)
        {
            return (T)Read(NewJavaScriptSerializer().DeserializeObject(json), typeof(T));
        }

        public string SaveObject(object obj)
        {
            return NewJavaScriptSerializer().Serialize(Write(obj));
        }

        public void LoadFromJson(object obj, JsonObject jsonObject)
        {
            Fill(obj, jsonObject.Values);
        }

        public JsonObject SaveToJson(object obj)
        {
            // Only an object that writes as a json object fits this cast; one that writes as a
            // string, number or list makes it throw.
            return new JsonObject((IDictionary<string, object>)Write(obj));
        }

        private static JavaScriptSerializer NewJavaScriptSerializer()
        {
            // The maximum lifts the serializer's default cap on json text length.
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        }

        internal object Read(object json, Type type)
        {
            // Converters are asked before the null check, so they also decide what a null json
            // value becomes.
            var converter = _typeConverters.FirstOrDefault(c => c.CanConvert(type));
            if (converter != null)
                return converter.Read(json, type, this);
            // Null for a plain value type gives its default, such as 0 or false; for a reference
            // type or a Nullable it gives null.
            if (json == null)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(object))
                return json;
            if (type == typeof(string))
                return Convert.ToString(json, CultureInfo.InvariantCulture);
            // A geometry is kept in its own json form, so an abstract Geometry member reads back as its shape.
            if (typeof(ESRI.ArcGIS.Client.Geometry.Geometry).IsAssignableFrom(type))
                return ESRI.ArcGIS.Client.Geometry.Geometry.FromJson(NewJavaScriptSerializer().Serialize(json));
            if (type.IsEnum)
                return ReadEnum(json, type);
            // Text is parsed as a date, while a number counts milliseconds from the Unix epoch in
            // UTC, so 86400000 reads as 1970-01-02.
            if (type == typeof(DateTime))
                return json is string ? DateTime.Parse((string)json, CultureInfo.InvariantCulture) : Epoch.AddMilliseconds(Convert.ToDouble(json, CultureInfo.InvariantCulture));
            if (type == typeof(Guid))
                return new Guid((string)json);
            if (type == typeof(Uri))
                return new Uri((string)json, UriKind.RelativeOrAbsolute);
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(json, type, CultureInfo.InvariantCulture);
            // Any other type given as text goes through its TypeDescriptor converter.
            if (json is string)
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString((string)json);

            var dictionary = json as IDictionary<string, object>;
            // Whatever is neither a dictionary nor a scalar by this point is taken to be an array.
            if (dictionary == null)
                return ReadList((IList)json, type);
            var valueType = GenericArgument(type, typeof(IDictionary<,>), 1);
            if (valueType != null)
            {
                // An interface target such as IDictionary<string, T> becomes a Dictionary<string,
                // T>, and the keys stay strings.
                var result = (IDictionary)Activator.CreateInstance(type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(typeof(string), valueType) : type);
                foreach (var pair in dictionary)
                    result[pair.Key] = Read(pair.Value, valueType);
                return result;
            }
            var obj = Create(ResolveType(type, dictionary));
            var serializable = obj as IJsonSerializable;
            // An IJsonSerializable gets a JsonObject over the same dictionary and reads its own
            // members, instead of going through Fill.
            if (serializable != null)
                serializable.Load(new JsonObject(dictionary), this);
            else
                Fill(obj, dictionary);
            return obj;
        }

        private object ReadList(IList items, Type type)
        {
            if (type.IsArray)
            {
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                    array.SetValue(Read(items[i], type.GetElementType()), i);
                return array;
            }
            // Non-array targets are filled through their one-argument Add. An interface becomes
            // List<T>, and the element type is finally taken from Add's parameter; it is object
            // when the type names no IEnumerable<T>.
            var elementType = GenericArgument(type, typeof(IEnumerable<>), 0) ?? typeof(object);
            var list = Activator.CreateInstance(type.IsInterface ? typeof(List<>).MakeGenericType(elementType) : type);
            var add = list.GetType().GetMethods().First(m => m.Name == "Add" && m.GetParameters().Length == 1);
            elementType = add.GetParameters()[0].ParameterType;
            foreach (var item in items)
                add.Invoke(list, new[] { Read(item, elementType) });
            return list;
        }

        private static object ReadEnum(object json, Type type)
        {
            var text = json as string;
            if (text == null)
                return Enum.ToObject(type, Convert.ToInt64(json, CultureInfo.InvariantCulture));
            // Text first matches an [EnumMember] value exactly, then an enum name ignoring case; a
            // name matching neither makes Enum.Parse throw.
            var field = type.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f =>
            {
                var member = f.GetCustomAttribute<EnumMemberAttribute>();
                return member != null && member.Value == text;
            });
            return field != null ? field.GetValue(null) : Enum.Parse(type, text, true);
        }

        private void Fill(object obj, IDictionary<string, object> json)
        {
            // Only members whose key is in the json are set, so absent ones keep the values they
            // already had; read-only properties are skipped.
            foreach (var member in Members(obj.GetType()))
            {
                object value;
                if (!json.TryGetValue(member.Key, out value))
                    continue;
                var property = member.Value as PropertyInfo;
                if (property != null)
                {
                    if (property.CanWrite)
                        property.SetValue(obj, Read(value, property.PropertyType));
                }
                else
                {
                    var field = (FieldInfo)member.Value;
                    field.SetValue(obj, Read(value, field.FieldType));
                }
            }
        }

        internal object Write(object value)
        {
            if (value == null)
                return null;
            var type = value.GetType();
            var converter = _typeConverters.FirstOrDefault(c => c.CanConvert(type));
            if (converter != null)
                return converter.Write(value, this);
            // The order of these checks matters. Strings are tested before the IEnumerable case,
            // which would otherwise write them as lists of characters, and IJsonSerializable is
            // tested before dictionaries and lists.
            if (value is string || type.IsPrimitive || value is decimal)
                return value;
            if (value is ESRI.ArcGIS.Client.Geometry.Geometry)
                return NewJavaScriptSerializer().DeserializeObject(((ESRI.ArcGIS.Client.Geometry.Geometry)value).ToJson());
            if (type.IsEnum)
            {
                // A value with no single named field, such as a combination of flags, finds no
                // field and is written with ToString.
                var field = type.GetField(value.ToString());
                var member = field == null ? null : field.GetCustomAttribute<EnumMemberAttribute>();
                return member != null ? member.Value : value.ToString();
            }
            if (value is DateTime)
                return (long)(((DateTime)value).ToUniversalTime() - Epoch).TotalMilliseconds;
            if (value is Guid || value is Uri)
                return value is Uri ? ((Uri)value).OriginalString : value.ToString();
            var serializable = value as IJsonSerializable;
            if (serializable != null)
                return serializable.Save(this).Values;
            var dictionary = value as IDictionary;
            if (dictionary != null)
            {
                var result = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in dictionary)
                    result[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = Write(entry.Value);
                return result;
            }
            var items = value as IEnumerable;
            if (items != null)
                return items.Cast<object>().Select(Write).ToList();
            var members = Members(type);
            var textConverter = TypeDescriptor.GetConverter(type);
            // A type with no members but with a string converter is written as text, which the
            // TypeDescriptor branch of Read turns back into the type.
            if (members.Count == 0 && textConverter.CanConvertFrom(typeof(string)))
                return textConverter.ConvertToInvariantString(value);
            var json = new Dictionary<string, object>();
            foreach (var member in members)
            {
                var property = member.Value as PropertyInfo;
                var memberValue = property != null ? property.GetValue(value) : ((FieldInfo)member.Value).GetValue(value);
                // Null members are left out of the json rather than written as null.
                if (memberValue != null)
                    json[member.Key] = Write(memberValue);
            }
            return json;
        }

        /// <summary>
        /// The cache is shared by all serializers and guarded by the lock in Members, so each type
        /// is examined only once.
        /// </summary>
        private static readonly Dictionary<Type, List<KeyValuePair<string, MemberInfo>>> MemberCache = new Dictionary<Type, List<KeyValuePair<string, MemberInfo>>>();

        private static List<KeyValuePair<string, MemberInfo>> Members(Type type)
        {
            lock (MemberCache)
            {
                List<KeyValuePair<string, MemberInfo>> members;
                if (MemberCache.TryGetValue(type, out members))
                    return members;
                members = new List<KeyValuePair<string, MemberInfo>>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                // Walks from the type up through its bases, one level at a time. Derived levels
                // come first, so a base member that reuses a [DataMember] name is dropped. Private
                // members count too when they carry [DataMember].
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var member in t.GetProperties(flags).Cast<MemberInfo>().Concat(t.GetFields(flags)))
                    {
                        var dataMember = member.GetCustomAttribute<DataMemberAttribute>();
                        if (dataMember == null)
                            continue;
                        var name = dataMember.Name ?? member.Name;
                        if (members.All(m => m.Key != name))
                            members.Add(new KeyValuePair<string, MemberInfo>(name, member));
                    }
                }
                // The property fallback applies only when no [DataMember] was found and the type
                // itself has no [DataContract]; a [DataContract] type without any [DataMember]
                // gets no members.
                if (members.Count == 0 && !type.IsDefined(typeof(DataContractAttribute), false))
                    members.AddRange(type.GetProperties()
                        .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                        .Select(p => new KeyValuePair<string, MemberInfo>(p.Name, p)));
                MemberCache[type] = members;
                return members;
            }
        }

        private static Type ResolveType(Type type, IDictionary<string, object> json)
        {
            var candidates = new List<Type>();
            AddKnownTypes(type, candidates);
            // The candidates are the type and every type reachable through [KnownType], with
            // abstract ones removed. With none left, the declared type is returned as is; with
            // one, that type is used whatever the json says.
            candidates.RemoveAll(t => t.IsAbstract);
            if (candidates.Count < 2)
                return candidates.Count == 1 ? candidates[0] : type;
            object typeName;
            // With several candidates, the json "type" is compared with each contract name
            // ignoring case: the type itself first, then known types in discovery order. No match
            // falls back to the declared type.
            json.TryGetValue("type", out typeName);
            // A type may write a shorter name than its contract name (a "featureSelectionDataSource"
            // writes "selectionDataSource"), so a contract name that ends with it comes next.
            return candidates.FirstOrDefault(t => string.Equals(ContractName(t), typeName as string, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(t => !string.IsNullOrEmpty(typeName as string) && ContractName(t).EndsWith((string)typeName, StringComparison.OrdinalIgnoreCase)) ?? type;
        }

        private static void AddKnownTypes(Type type, List<Type> types)
        {
            // The Contains check stops cycles in which known types name each other.
            if (types.Contains(type))
                return;
            types.Add(type);
            foreach (var knownType in type.GetCustomAttributes<KnownTypeAttribute>(true).Where(k => k.Type != null))
                AddKnownTypes(knownType.Type, types);
        }

        private static string ContractName(Type type)
        {
            var contract = type.GetCustomAttribute<DataContractAttribute>(false);
            // A [DataContract] Name declared on the type itself wins; otherwise it is the class
            // name with its first letter lowered, so MapLayer becomes mapLayer.
            return contract != null && contract.Name != null ? contract.Name : char.ToLowerInvariant(type.Name[0]) + type.Name.Substring(1);
        }

        private static object Create(Type type)
        {
            // GetUninitializedObject runs neither constructors nor field initializers; other types
            // need a parameterless constructor, which may be non-public.
            return type.IsDefined(typeof(DataContractAttribute), false)
                ? FormatterServices.GetUninitializedObject(type)
                : Activator.CreateInstance(type, true);
        }

        private static Type GenericArgument(Type type, Type genericInterface, int index)
        {
            // The type itself is checked first, because an interface such as IDictionary<string,
            // T> does not list itself among its own interfaces. For List<int> with IEnumerable<>
            // and index 0, the result is int.
            var match = (type.IsGenericType && type.GetGenericTypeDefinition() == genericInterface ? new[] { type } : type.GetInterfaces())
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == genericInterface);
            return match == null ? null : match.GetGenericArguments()[index];
        }
    }
}
