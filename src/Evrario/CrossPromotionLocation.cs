/*
 * One place in the game where the studio's other games are promoted (ambient, interstitial,
 * banner, ...), as the server describes it.
 */
namespace Evrario
{
    public class CrossPromotionLocation : ServerObjectDocument
    {
        public string location;
        public bool active;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("location", () => location);
            AddMapping("active", () => active);
        }

        public bool CanShow()
        {
            return active;
        }
    }
}
