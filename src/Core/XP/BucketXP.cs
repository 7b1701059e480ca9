/*
 * Keeps experience and level under BUCKET_XP. It claims the two exact keys, so
 * HandleLegacyServerData takes them from the old single save into this bucket.
 */
using System.Collections.Generic;
using Core.Utils;

namespace Core.XP
{
	/// <summary>
	/// The player's experience and level.
	/// </summary>
	public class BucketXP : BucketBase
	{
		private const string BUCKET_KEY = "BUCKET_XP";

		public override string GetBucketKey()
		{
			return BUCKET_KEY;
		}

		public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
		{
			base.AddKeys(keyBucketDict);
			keyBucketDict.Add("experience", this);
			keyBucketDict.Add("level", this);
		}
	}
}
