/*
 * A piece of server data: each subclass maps its fields to the wire's keys in AddMappings, and the
 * object fills itself from a reply (FillFromHashtable) and writes itself out (GenerateHashTable).
 * A mapping marked for upload goes into the hashtable that requests send; GenerateHashTable(false)
 * writes every mapped field, as the disk cache keeps them. Fields may be numbers, strings, bools,
 * arrays or lists of those, Hashtables, string-to-int dictionaries, or other server objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using Core.Debugging;
using Core.Utils;

namespace Evrario
{
    public abstract class ServerObjectBase
    {
        /// <summary>
        /// One entry per mapped field: the wire key, the reflected field it reads and writes, and
        /// whether uploads include it.
        /// </summary>
        private class Mapping
        {
            public string m_key;
            public FieldInfo m_field;
            public bool m_upload;
        }

        /// <summary>
        /// Stays null until Mappings is first read; AddMapping adds to it directly, so calling
        /// AddMapping outside AddMappings before that first read throws a NullReferenceException.
        /// </summary>
        private List<Mapping> m_mappings;

        private List<Mapping> Mappings
        {
            get
            {
                if (m_mappings == null)
                {
                    m_mappings = new List<Mapping>();
                    // The list is assigned before AddMappings runs so that the subclass's
                    // AddMapping calls have a list to add to; mappings keep the order of those
                    // calls.
                    AddMappings();
                }
                return m_mappings;
            }
        }

        protected virtual void AddMappings()
        {
        }

        protected void AddMapping<T>(string key, Expression<Func<T>> field)
        {
            AddMapping(key, field, false);
        }

        /// <summary>Maps the field the expression reads to a wire key; upload puts it in what requests send.</summary>
        protected void AddMapping<T>(string key, Expression<Func<T>> field, bool upload)
        {
            // The expression body must read a field, as in () => code. A property gives a
            // PropertyInfo, so the FieldInfo cast throws, and a body that is not a member access
            // fails the first cast. Only the FieldInfo is kept, so it is later applied to whatever
            // object is passed to GetValue or SetValue.
            m_mappings.Add(new Mapping { m_key = key, m_field = (FieldInfo)((MemberExpression)field.Body).Member, m_upload = upload });
        }

        public Hashtable GenerateHashTable(bool uploadOnly)
        {
            Hashtable table = new Hashtable();
            foreach (Mapping mapping in Mappings)
            {
                // With uploadOnly false every mapping is written; with true only upload mappings
                // are, and ToWire passes the same flag down to nested server objects.
                if (!uploadOnly || mapping.m_upload)
                    table[mapping.m_key] = ToWire(mapping.m_field.GetValue(this), uploadOnly);
            }
            return table;
        }

        public void FillFromHashtable(Hashtable data)
        {
            foreach (Mapping mapping in Mappings)
            {
                // A key absent from the reply leaves the field unchanged, while a key present with
                // a null value resets the field through FromWire.
                if (data.ContainsKey(mapping.m_key))
                    mapping.m_field.SetValue(this, FromWire(data[mapping.m_key], mapping.m_field.FieldType));
            }
        }

        /// <summary>Writes the object's fields to the log, after the prefix.</summary>
        public void Print(string prefix, LogChannel channel)
        {
            // Passing false logs every mapped field, not just the uploaded ones.
            Debugger.Log(channel + ": " + prefix + JSON.JsonEncode(GenerateHashTable(false)), Debugger.Severity.MESSAGE, (int)SharedSystems.Systems.SERVER_OBJECT);
        }

        /// <summary>
        /// Works recursively: nested server objects and any dictionary become Hashtables, and any
        /// IList, arrays included, becomes an ArrayList. Strings are not IList, so they and other
        /// values pass through as they are.
        /// </summary>
        private static object ToWire(object value, bool uploadOnly)
        {
            if (value is ServerObjectBase serverObject)
                return serverObject.GenerateHashTable(uploadOnly);
            if (value is IDictionary dictionary)
            {
                Hashtable table = new Hashtable();
                foreach (DictionaryEntry entry in dictionary)
                    table[entry.Key] = ToWire(entry.Value, uploadOnly);
                return table;
            }
            if (value is IList list)
            {
                ArrayList array = new ArrayList();
                foreach (object item in list)
                    array.Add(ToWire(item, uploadOnly));
                return array;
            }
            return value;
        }

        private static object FromWire(object value, Type type)
        {
            // A null value gives the type's default, for example 0 for an int or false for a bool.
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            // Matches names case-insensitively and also accepts a numeric string; a name the enum
            // lacks makes Enum.Parse throw.
            if (type.IsEnum)
                return Enum.Parse(type, Convert.ToString(value, CultureInfo.InvariantCulture), true);
            // A JSON number of another numeric type is converted, for example 3.7 read into an int
            // field becomes 4.
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (typeof(ServerObjectBase).IsAssignableFrom(type))
            {
                // Needs a public parameterless constructor; a value that is not a Hashtable gives
                // an empty child.
                ServerObjectBase child = (ServerObjectBase)Activator.CreateInstance(type);
                if (value is Hashtable table)
                    child.FillFromHashtable(table);
                return child;
            }
            if (type == typeof(Hashtable))
                return value as Hashtable;
            if (type.IsArray)
            {
                // A value that is not a list gives an empty array rather than null.
                IList items = value as IList ?? new ArrayList();
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                    array.SetValue(FromWire(items[i], type.GetElementType()), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in value as IList ?? new ArrayList())
                    list.Add(FromWire(item, type.GetGenericArguments()[0]));
                return list;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
                Type[] arguments = type.GetGenericArguments();
                // Keys are converted as well as values, so a Hashtable with string keys and
                // numeric values fills a Dictionary<string, int> entry by entry.
                foreach (DictionaryEntry entry in value as Hashtable ?? new Hashtable())
                    dictionary[FromWire(entry.Key, arguments[0])] = FromWire(entry.Value, arguments[1]);
                return dictionary;
            }
            // Any other type is returned unconverted, so SetValue throws if it does not fit the
            // field.
            return value;
        }
    }
}
