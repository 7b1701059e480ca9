/*
 * Stand-in for UnityEngine.JsonUtility, handed on to Newtonsoft.Json with Unity's rules: only the
 * fields Unity serializes (public or [SerializeField]; no properties, no dictionaries), enums as
 * numbers, references to engine objects left out, fields missing from the text keep their value,
 * and arrays and lists are replaced, not appended to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return SerializedFields.Of(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType) && !IsObjectCollection(f.FieldType)).Cast<MemberInfo>().ToList();
            }

            private static bool IsObjectCollection(Type type)
            {
                Type element = type.IsArray ? type.GetElementType() : SerializedFields.IsList(type) ? type.GetGenericArguments()[0] : null;
                return element != null && typeof(Object).IsAssignableFrom(element);
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null)
                    contract.DefaultCreator = () => SerializedFields.New(objectType);
                return contract;
            }
        }

        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            FloatParseHandling = FloatParseHandling.Double
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return string.Empty;
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_settings);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            // Newtonsoft also reads a top-level JSON array or a bare value here, whereas Unity's
            // JsonUtility throws an ArgumentException unless the text is a JSON object.
            return JsonConvert.DeserializeObject(json, type, s_settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null)
                return;
            JsonConvert.PopulateObject(json, objectToOverwrite, s_settings);
        }
    }
}
