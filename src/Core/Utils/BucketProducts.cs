/*
 * Keeps the shop's state under BUCKET_PRODUCTS by claiming one exact key,
 * upgrade_restore_required. It has no trailing "_", so it matches only itself.
 */
using System.Collections.Generic;

namespace Core.Utils
{
	/// <summary>
	/// The shop's own state.
	/// </summary>
	public class BucketProducts : BucketBase
	{
		private const string BUCKET_KEY = "BUCKET_PRODUCTS";

		public override string GetBucketKey()
		{
			return BUCKET_KEY;
		}

		public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
		{
			base.AddKeys(keyBucketDict);
			keyBucketDict.Add("upgrade_restore_required", this);
		}
	}
}
