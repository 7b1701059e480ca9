/*
 * Keeps the special-offer pacing values under BUCKET_SPECIAL_OFFER.
 */
using System.Collections.Generic;

namespace Core.Utils
{
	/// <summary>
	/// When each special offer was last shown.
	/// </summary>
	public class BucketSpecialOffer : BucketBase
	{
		private const string BUCKET_KEY = "BUCKET_SPECIAL_OFFER";

		public override string GetBucketKey()
		{
			return BUCKET_KEY;
		}

		public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
		{
			base.AddKeys(keyBucketDict);
			// None of the five claimed keys ends in "_". CutLegacyKey therefore matches each one
			// only by its exact name, and a longer key that merely starts with one of them stays
			// unclaimed.
			keyBucketDict.Add("repeat_shown_count", this);
			keyBucketDict.Add("repeat_cooldown_last_shown_time", this);
			keyBucketDict.Add("repeat_cooldown_boots_at_last_shown", this);
			keyBucketDict.Add("repeat_cooldown_sessions_at_last_shown", this);
			keyBucketDict.Add("last_offer_time", this);
		}
	}
}
