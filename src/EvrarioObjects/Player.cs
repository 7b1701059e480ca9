using Evrario;

namespace EvrarioObjects
{
    /// <summary>
    /// The player's record on the server: country, push token, whether analytics are recorded, and
    /// where the install came from.
    /// </summary>
    public class Player : ServerObjectDocument
    {
        /// <summary>
        /// How the install was acquired, from the attribution SDK's conversion data.
        /// </summary>
        public class Acquisition : ServerObjectBase
        {
            public string status;
            public string source;
            public string campaign;
            public string campaignHash;
            public string sourceHash;

            protected override void AddMappings()
            {
                AddMapping("status", () => status, true);
                AddMapping("source", () => source, true);
                AddMapping("campaign", () => campaign, true);
                AddMapping("campaign_hash", () => campaignHash, true);
                AddMapping("source_hash", () => sourceHash, true);
            }
        }

        public string country;
        public string pushNotificationToken;
        public bool recordAnalytics;
        public Acquisition acquisition;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("country", () => country, true);
            AddMapping("push_notification_token", () => pushNotificationToken, true);
            AddMapping("record_analytics", () => recordAnalytics);
            AddMapping("acquisition", () => acquisition, true);
        }

        /// <summary>The acquisition of an organic install: one that came from no campaign.</summary>
        public Acquisition GetOrganicAcquisition()
        {
            return acquisition != null && string.IsNullOrEmpty(acquisition.campaignHash) ? acquisition : null;
        }

        public Acquisition GetAcquisitionWithCampaignHash(string campaignHash)
        {
            return acquisition != null && acquisition.campaignHash == campaignHash ? acquisition : null;
        }
    }
}
