/*
 * The framework's part of the game settings (the remote config): the XP levels and their rewards,
 * the customise rows, when to ask for a rating, the store and share links, the GDPR consent rule
 * and the cross-promotion timing. Read with JsonUtility; the field names are the config's keys.
 */
using System;

namespace EvrarioObjects
{
    [Serializable]
    public class GameSettings
    {
        public XPSystemSettings xpSystemSettings;
        public RatingsSettings ratingsSettings;
        public Links links;
        public GDPRSettings gdpr;
        public CrossPromotionSettings crossPromotionSettings;

        [Serializable]
        public class XPSystemSettings
        {
            public bool xpSystemOn;
            public XPLevelSettings[] xpLevelSettings;
            public XPGiveAways xpGiveAways;
            public CustomiseSettings[] customiseSettings;
            /// <summary>Percent chance (1-100) that the double-XP button shows.</summary>
            public int xpDoubleButtonShowPercentage;
            public float xpBarValueToGivePerFrame;
            public float xpBarMaxWaitTime;
        }

        [Serializable]
        public class XPLevelSettings
        {
            public int levelNumber;
            public int xpToComplete;
            public string unlockClientIDOverride;
            public CategoryChance[] categoryChance;
        }

        [Serializable]
        public class CategoryChance
        {
            public string category;
            public int percentage;
        }

        [Serializable]
        public class XPGiveAways
        {
            public string giveAwayID;
            public string rateUs;
        }

        [Serializable]
        public class CustomiseSettings
        {
            public string customiseCategories;
            public string customiseCategoriesLocalisationName;
        }

        [Serializable]
        public class RatingsSettings
        {
            public int ratingSessionsSinceUpdate;
            public int ratingsessionsSinceNotNow;
            public int ratingTimesHighScoreBeaten;
            public int ratingChallenges;
            public int ratingReviewThreshold;
        }

        [Serializable]
        public class Links
        {
            public string appstoreURL;
            public string appstoreAndroidURL;
            public string appstoreIOSURL;
            public string shareLink;
        }

        [Serializable]
        public class GDPRSettings
        {
            public bool allowNoConsent;
        }

        [Serializable]
        public class CrossPromotionSettings
        {
            /// <summary>Milliseconds a promotion's image shows when its ad names no time.</summary>
            public long ambientImageBackupDisplayTime;
        }
    }
}
