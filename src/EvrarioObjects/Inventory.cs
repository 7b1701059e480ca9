/*
 * Server document holding a player ID and a dictionary of balances keyed by item code, with a
 * lookup that defaults missing balances to zero.
 */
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

        public int GetInventoryItemBalance(string code)
        {
            int balance;
            // Gives 0 when balances is null or lacks the code: with balances {gem:5}, "gem"
            // returns 5 and "coin" returns 0.
            return balances != null && balances.TryGetValue(code, out balance) ? balance : 0;
        }
    }
}
