/*
 * A server object stored on its own, under an id: the documents a reply lists and the disk cache
 * keeps. On the wire each carries "object_type", the class name, beside its mapped fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evrario
{
    public class ServerObjectDocument : ServerObjectBase
    {
        public const string OBJECT_TYPE_KEY = "object_type";

        private static Dictionary<string, Type> s_types;

        public string objectID;

        public long updatedOn;

        protected override void AddMappings()
        {
            AddMapping("object_id", () => objectID);
            AddMapping("updated_on", () => updatedOn);
        }

        public static string GetObjectType(Type type)
        {
            return type.Name;
        }

        /// <summary>The document class a wire object_type names.</summary>
        public static Type GetDocumentType(string objectType)
        {
            if (s_types == null)
            {
                s_types = typeof(ServerObjectDocument).Assembly.GetTypes()
                    .Where(t => typeof(ServerObjectDocument).IsAssignableFrom(t) && !t.IsAbstract)
                    .GroupBy(t => t.Name)
                    .ToDictionary(g => g.Key, g => g.First());
            }
            return objectType != null && s_types.TryGetValue(objectType, out Type type) ? type : null;
        }
    }
}
