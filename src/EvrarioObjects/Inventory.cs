using System.Collections.Generic;
using Evrario;

namespace EvrarioObjects
{
    public class Inventory : ServerObjectDocument
    {
        public string playerID;
        public Dictionary<string,int> balances;
        
        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("balances",()=>balances);
            AddMapping("player_id",()=>playerID);
        }
    }
}
