/*
 * One place in the game where the studio's other games are promoted (ambient, interstitial,
 * banner, ...), as the server describes it: its ads in turn, each a video or an image with the
 * page it opens, shown for its time and its loops, or an empty slot that shows nothing for its
 * time. It may wait a number of boots after it last showed, and a time after the session starts.
 * The ad in turn is kept across starts.
 */
using Core.Utils;

namespace Evrario
{
    public class CrossPromotionLocation : ServerObjectDocument
    {
        public class Ad : ServerObjectBase
        {
            public string name;
            public string video;
            public string image;
            public string actionUrl;
            /// <summary>Milliseconds an image or an empty slot shows.</summary>
            public long timer;
            /// <summary>Times the ad plays again before the next one; below zero, for ever.</summary>
            public int loopCount;

            protected override void AddMappings()
            {
                AddMapping("name", () => name);
                AddMapping("video", () => video);
                AddMapping("image", () => image);
                AddMapping("action_url", () => actionUrl);
                AddMapping("timer", () => timer);
                AddMapping("loop_count", () => loopCount);
            }
        }

        public string location;
        public bool active;
        public bool muted;
        public int bootsBetween;
        /// <summary>Milliseconds of the session before it shows.</summary>
        public long timeBefore;
        public Ad[] ads;

        public bool Muted
        {
            get { return muted; }
        }

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("location", () => location);
            AddMapping("active", () => active);
            AddMapping("muted", () => muted);
            AddMapping("boots_between", () => bootsBetween);
            AddMapping("time_before", () => timeBefore);
            AddMapping("ads", () => ads);
        }

        public bool CanShow()
        {
            return active && ads != null && ads.Length > 0;
        }

        public bool CanShow_BootsBetween()
        {
            int boots = SaveDataManager.GetInt(BucketCrossPromotion.CROSSPROMO_BOOT_COUNTER, 0);
            int shownAt = SaveDataManager.GetInt(BucketCrossPromotion.CROSSPROMO_BOOT_FIRST, location, -1);
            return shownAt < 0 || boots - shownAt >= bootsBetween;
        }

        public bool CanShow_TimeBefore()
        {
            return UseStatsManager.Instance.GetTimeSinceSessionStartTime() >= timeBefore;
        }

        private int Index
        {
            get { return SaveDataManager.GetInt(BucketCrossPromotion.PROMOTION_INDEX, location, 0) % ads.Length; }
        }

        public Ad GetAd()
        {
            return ads[Index];
        }

        /// <summary>The ad in turn is about to show: the boot it shows in is kept.</summary>
        public void UpdateAd()
        {
            SaveDataManager.SetInt(BucketCrossPromotion.CROSSPROMO_BOOT_FIRST, location, SaveDataManager.GetInt(BucketCrossPromotion.CROSSPROMO_BOOT_COUNTER, 0));
        }

        public void BumpIndex()
        {
            SaveDataManager.SetInt(BucketCrossPromotion.PROMOTION_INDEX, location, (Index + 1) % ads.Length);
        }

        /// <summary>Downloads the next ad's image ahead, so it shows at once.</summary>
        public void CacheNext()
        {
            string image = ImageUrl(ads[(Index + 1) % ads.Length]);
            if (image != null)
                WebImage.Request(image, loaded => { }, null, null, location, (int)CrossPromotionManager.MaxWaitTime);
        }

        public bool IsEmptyAd()
        {
            return string.IsNullOrEmpty(GetAd().video) && string.IsNullOrEmpty(GetAd().image);
        }

        public long GetTimer()
        {
            return GetAd().timer;
        }

        public int GetLoopCount()
        {
            return GetAd().loopCount;
        }

        public string GetVideo()
        {
            return string.IsNullOrEmpty(GetAd().video) ? null : CloudDomains.Img + "/" + GetAd().video;
        }

        public string GetImage()
        {
            return ImageUrl(GetAd());
        }

        private static string ImageUrl(Ad ad)
        {
            return string.IsNullOrEmpty(ad.image) ? null : CloudDomains.Img + "/" + ad.image;
        }

        public string GetActionUrl()
        {
            return GetAd().actionUrl;
        }
    }
}
