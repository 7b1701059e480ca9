using Evrario;

namespace EvrarioObjects
{
    /// <summary>
    /// A soft currency of the game's bank.
    /// </summary>
    public class Currency : ServerObjectDocument
    {
        public string code;
        public string name;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("code", () => code);
            AddMapping("name", () => name);
        }
    }
}
