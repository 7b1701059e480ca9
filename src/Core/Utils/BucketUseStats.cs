/*
 * Claims the three use-stats keys, the same names UseStatsManager reads and writes through
 * SaveDataManager. The boots count, sessions count and install time are therefore saved inside
 * BUCKET_USE_STATS.
 */
using System.Collections.Generic;

namespace Core.Utils
{
	/// <summary>
	/// How much the game has been used.
	/// </summary>
	public class BucketUseStats : BucketBase
	{
		private const string BUCKET_KEY = "BUCKET_USE_STATS";

		public override string GetBucketKey()
		{
			return BUCKET_KEY;
		}

		public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
		{
			base.AddKeys(keyBucketDict);
			keyBucketDict.Add("use_stats_boots", this);
			keyBucketDict.Add("use_stats_sessions", this);
			keyBucketDict.Add("use_stats_install_time", this);
		}
	}
}
