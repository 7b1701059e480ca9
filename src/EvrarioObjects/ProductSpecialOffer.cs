using Evrario;

namespace EvrarioObjects
{
    /// <summary>
    /// A product offered in a popup at some places in the game, once its triggers are met, and
    /// again after its cooldowns, up to its repeat count (-1: no limit).
    /// </summary>
    public class ProductSpecialOffer : ServerObjectDocument
    {
        public class Trigger : ServerObjectBase
        {
            public string conditionType;
            public long value;

            protected override void AddMappings()
            {
                AddMapping("condition_type", () => conditionType);
                AddMapping("value", () => value);
            }
        }

        public string productCode;
        public string oldProductCode;
        public string imageURL;
        public string[] locations;
        public int repeatCount;
        public long cooldownTimer;
        public int cooldownBoots;
        public int cooldownSessions;
        public Trigger[] triggers;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("product_code", () => productCode);
            AddMapping("old_product_code", () => oldProductCode);
            AddMapping("image_url", () => imageURL);
            AddMapping("locations", () => locations);
            AddMapping("repeat_count", () => repeatCount);
            AddMapping("cooldown_timer", () => cooldownTimer);
            AddMapping("cooldown_boots", () => cooldownBoots);
            AddMapping("cooldown_sessions", () => cooldownSessions);
            AddMapping("triggers", () => triggers);
        }
    }
}
