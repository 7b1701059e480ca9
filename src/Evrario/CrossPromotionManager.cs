/*
 * The cross-promotion of the studio's other games: at start, and again once a new player is made,
 * the locations come from the server (the cached ones at once), and each promotion in the game asks for its
 * location's settings.
 */
using System.Collections.Generic;
using Core.Utils;
using EvrarioObjects;
using EvrarioRequests;
using Evrario.Utils;

namespace Evrario
{
    public class CrossPromotionManager : MonoSingleton<CrossPromotionManager>
    {
        /// <summary>Seconds a promotion's image or video may take to arrive.</summary>
        public const float MaxWaitTime = 10f;

        private readonly Dictionary<string, CrossPromotionLocation> m_locations = new Dictionary<string, CrossPromotionLocation>();

        protected override void Init()
        {
            EvrarioEvents.NewPlayer += HandleNewPlayer;
            // The cached locations are there at once, for a promotion that shows as the game starts.
            ResponseObjectHandler cached = Server.Instance.SearchCacheNow(new Request { hitCacheSearch = LocationsSearch() });
            if (cached != null)
                GotLocations(cached);
            RequestLocations();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EvrarioEvents.NewPlayer -= HandleNewPlayer;
        }

        private void HandleNewPlayer(Player player)
        {
            RequestLocations();
        }

        private static CacheSearchCriteria LocationsSearch()
        {
            CacheSearchCriteria cacheSearch = new CacheSearchCriteria();
            cacheSearch.type = typeof(CrossPromotionLocation);
            return cacheSearch;
        }

        private void RequestLocations()
        {
            CrossPromotions.GetLocations(new BaseOptions(), LocationsSearch(), null, GotLocations, GotLocations);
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
