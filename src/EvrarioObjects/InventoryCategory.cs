/*
 * Server document carrying a category's name and code, each mapped under a key of the same name
 * after the base mappings.
 */
using Evrario;

namespace EvrarioObjects
{
    public class InventoryCategory : ServerObjectDocument
    {
        public string name;
        public string code;
        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("name", () => name);
            AddMapping("code", () => code);
        }
    }
}
