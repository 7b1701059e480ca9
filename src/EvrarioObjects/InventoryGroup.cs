using Evrario;

namespace EvrarioObjects
{
    /// <summary>
    /// A group of inventory items (such as the give-aways).
    /// </summary>
    public class InventoryGroup : ServerObjectDocument
    {
        public string code;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("code", () => code);
        }
    }
}
