using System.Collections.Generic;
using Evrario;

namespace EvrarioObjects
{
    /// <summary>
    /// The player's currency balances on the server.
    /// </summary>
    public class Bank : ServerObjectDocument
    {
        public Dictionary<string, int> balances;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("balances", () => balances);
        }
    }
}
