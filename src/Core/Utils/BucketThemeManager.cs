/*
 * Keeps the equipped themes under BUCKET_THEME_MANAGER by claiming the single exact key
 * theme_save_data. Its value is written to PlayerPrefs as JSON with the rest of the bucket.
 */
using System.Collections.Generic;

namespace Core.Utils
{
	/// <summary>
	/// The themes the player has equipped.
	/// </summary>
	public class BucketThemeManager : BucketBase
	{
		private const string BUCKET_KEY = "BUCKET_THEME_MANAGER";

		public override string GetBucketKey()
		{
			return BUCKET_KEY;
		}

		public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
		{
			base.AddKeys(keyBucketDict);
			keyBucketDict.Add("theme_save_data", this);
		}
	}
}
