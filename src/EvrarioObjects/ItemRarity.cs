using Evrario;

namespace EvrarioObjects
{
    /// <summary>
    /// How rare an inventory item is; the weight sets its chance when an item is drawn.
    /// </summary>
    public class ItemRarity : ServerObjectDocument
    {
        public string code;
        public float weight;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("code", () => code);
            AddMapping("weight", () => weight);
        }
    }
}
