/*
 * One answer, from the server or the disk cache: the hits in their order, the helper documents
 * that came with them, and the id of a dependant document the server deleted. Documents are made
 * from their wire form when asked for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Evrario
{
    public class ResponseObjectHandler
    {
        private readonly List<string> m_hits;
        private readonly List<string> m_helpers;
        private readonly Hashtable m_objects;

        public ResponseObjectHandler(Hashtable reply)
        {
            // A missing "hits" or "helpers" entry, or one that is not a list, gives an empty list.
            // Each id is kept as its ToString form.
            m_hits = Ids(reply["hits"]);
            m_helpers = Ids(reply["helpers"]);
            m_objects = reply["objects"] as Hashtable ?? new Hashtable();
            DeletedDependantObjectID = reply["deleted_dependant_object_id"] as string;
        }

        public string DeletedDependantObjectID { get; private set; }

        private static List<string> Ids(object list)
        {
            return (list as IList ?? new ArrayList()).Cast<object>().Select(id => id.ToString()).ToList();
        }

        private object Create(string id, Type wanted)
        {
            // A null id, or an id with no document hashtable in the answer, gives null.
            Hashtable data = id == null ? null : m_objects[id] as Hashtable;
            if (data == null)
                return null;
            // The document's own type key picks the class. When it gives none, the wanted type is
            // used instead. A document whose class does not fit the wanted type gives null rather
            // than a bad cast.
            Type type = ServerObjectDocument.GetDocumentType(data[ServerObjectDocument.OBJECT_TYPE_KEY] as string) ?? wanted;
            if (type == null || (wanted != null && !wanted.IsAssignableFrom(type)))
                return null;
            // A new document is built on each call, so asking for the same id twice gives two
            // separate objects.
            ServerObjectDocument document = (ServerObjectDocument)Activator.CreateInstance(type);
            document.FillFromHashtable(data);
            return document;
        }

        public int GetNumHits()
        {
            return m_hits.Count;
        }

        public string[] GetOrder()
        {
            return m_hits.ToArray();
        }

        /// <summary>
        /// With no wanted type, only the document's own type key can pick the class.
        /// </summary>
        public object GetHit(string id)
        {
            return Create(id, null);
        }

        public T GetHit<T>(string id) where T : ServerObjectDocument
        {
            return Create(id, typeof(T)) as T;
        }

        public T GetHitFromIndex<T>(int index) where T : ServerObjectDocument
        {
            // An index out of range gives null instead of throwing.
            return index >= 0 && index < m_hits.Count ? GetHit<T>(m_hits[index]) : null;
        }

        public List<T> GetHelperObjects<T>() where T : ServerObjectDocument
        {
            // Helpers of other classes are dropped, and the rest keep the answer's order.
            return m_helpers.Select(id => Create(id, typeof(T)) as T).Where(o => o != null).ToList();
        }

        public T GetHelperObject<T>() where T : ServerObjectDocument
        {
            // The first helper of the type, or null when there is none.
            return GetHelperObjects<T>().FirstOrDefault();
        }
    }
}
