/*
 * The cross-promotion of the studio's other games: at start the locations come from the server (or
 * its cache), and each promotion in the game asks for its location's settings.
 */
using System.Collections.Generic;
using Core.Utils;
using EvrarioRequests;

namespace Evrario
{
    public class CrossPromotionManager : MonoSingleton<CrossPromotionManager>
    {
        /// <summary>Seconds a promotion's image or video may take to arrive.</summary>
        public const float MaxWaitTime = 10f;

        private readonly Dictionary<string, CrossPromotionLocation> m_locations = new Dictionary<string, CrossPromotionLocation>();

        protected override void Init()
        {
            CacheSearchCriteria cacheSearch = new CacheSearchCriteria();
            cacheSearch.type = typeof(CrossPromotionLocation);
            CrossPromotions.GetLocations(new BaseOptions(), cacheSearch, null, GotLocations, GotLocations);
        }

        private void GotLocations(ResponseObjectHandler response)
        {
            for (int i = 0; i < response.GetNumHits(); i++)
            {
                CrossPromotionLocation location = response.GetHitFromIndex<CrossPromotionLocation>(i);
                m_locations[location.location] = location;
            }
        }

        /// <summary>The location's settings, or null when the server has none for it.</summary>
        public CrossPromotionLocation GetLocationSettings(string location)
        {
            CrossPromotionLocation settings;
            return m_locations.TryGetValue(location, out settings) ? settings : null;
        }
    }
}
