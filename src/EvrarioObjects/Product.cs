/*
 * Describes a shop product read from the server: what it grants as side effects and what it costs,
 * with helpers that read these. Its inventory item codes come from the side effects, and its
 * currency and price come from the first cost whose type is "currency". Each helper treats a null
 * array as empty.
 */
using System.Collections.Generic;
using Evrario;

namespace EvrarioObjects
{
    /// <summary>
    /// Something the shop sells: what it gives (side effects: inventory items and their quantity),
    /// what it costs (in a currency, or in money through the store when it needs a store receipt),
    /// and the store's price once the store has verified it.
    /// </summary>
    public class Product : ServerObjectDocument
    {
        /// <summary>
        /// One thing the product grants: the code of the related item and how many of it.
        /// </summary>
        public class SideEffect : ServerObjectBase
        {
            public string relatedCode;
            public int quantity;

            protected override void AddMappings()
            {
                AddMapping("related_code", () => relatedCode);
                AddMapping("quantity", () => quantity);
            }
        }

        /// <summary>
        /// One price of the product; relatedObjectType says what kind of thing relatedCode names.
        /// </summary>
        public class Cost : ServerObjectBase
        {
            /// <summary>
            /// GetCurrencyCost matches relatedObjectType against this exact string.
            /// </summary>
            public const string CURRENCY = "currency";

            public string relatedCode;
            public string relatedObjectType;
            public int value;

            protected override void AddMappings()
            {
                AddMapping("related_code", () => relatedCode);
                AddMapping("related_object_type", () => relatedObjectType);
                AddMapping("value", () => value);
            }
        }

        public string code;
        public string clientID;
        public string name;
        public bool requiresStoreReceipt;
        public bool consumable;
        public bool showInShop;
        public SideEffect[] sideEffects;
        public Cost[] costs;
        /// <summary>
        /// These three fields are not among the keys registered in AddMappings below.
        /// </summary>
        public string localizedPrice;
        public string currencyCode;
        public decimal price;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("code", () => code);
            AddMapping("client_id", () => clientID);
            AddMapping("name", () => name);
            AddMapping("requires_store_receipt", () => requiresStoreReceipt);
            AddMapping("consumable", () => consumable);
            AddMapping("show_in_shop", () => showInShop);
            AddMapping("side_effects", () => sideEffects);
            AddMapping("costs", () => costs);
        }

        /// <summary>
        /// Gives each side effect's relatedCode in array order, with duplicates kept and quantities
        /// dropped; a null sideEffects gives an empty list.
        /// </summary>
        public List<string> GetInventoryItemCodes()
        {
            List<string> codes = new List<string>();
            foreach (SideEffect effect in sideEffects ?? new SideEffect[0])
                codes.Add(effect.relatedCode);
            return codes;
        }

        /// <summary>
        /// Only the first cost typed "currency" counts; later ones are ignored, and no match or a
        /// null costs array gives null.
        /// </summary>
        private Cost GetCurrencyCost()
        {
            foreach (Cost cost in costs ?? new Cost[0])
            {
                if (cost.relatedObjectType == Cost.CURRENCY)
                    return cost;
            }
            return null;
        }

        public string GetCostCurrency()
        {
            Cost cost = GetCurrencyCost();
            return cost != null ? cost.relatedCode : null;
        }

        /// <summary>
        /// Gives 0 when no currency cost exists, so that case reads the same as a cost of 0.
        /// Example: costs holding one {"currency", code X, value 50} give GetCost 50 and
        /// GetCostCurrency X.
        /// </summary>
        public int GetCost()
        {
            Cost cost = GetCurrencyCost();
            return cost != null ? cost.value : 0;
        }
    }
}
