using Evrario;

namespace EvrarioObjects
{
    /// <summary>
    /// A store purchase the server accepted.
    /// </summary>
    public class Purchase : ServerObjectDocument
    {
        public string productCode;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("product_code", () => productCode);
        }
    }
}
