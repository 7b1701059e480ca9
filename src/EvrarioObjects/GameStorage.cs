/*
 * Server document pairing a free-form Hashtable payload, mapped as stored_data, with a storage_key
 * string, both registered after the base mappings.
 */
using System.Collections;
using Evrario;

namespace EvrarioObjects
{
    public class GameStorage : ServerObjectDocument
    {
        public Hashtable data;
        
        public string storageKey;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping<Hashtable>("stored_data", () => this.data);
            AddMapping<string>("storage_key", () => this.storageKey);
        }
    }
}
