/*
 * Claims the GDPR consent keys for the BUCKET_GDPR save.
 */
using System.Collections.Generic;

namespace Core.Utils
{
	/// <summary>
	/// The player's GDPR answers, per consent version.
	/// </summary>
	public class BucketGDPR : BucketBase
	{
		private const string BUCKET_KEY = "BUCKET_GDPR";

		public override string GetBucketKey()
		{
			return BUCKET_KEY;
		}

		public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
		{
			base.AddKeys(keyBucketDict);
			// Both keys end in "_" and so are prefixes: CutLegacyKey matches every saved key that
			// starts with them, as well as each bare key itself. Dictionary.Add throws if a key is
			// already in the dictionary passed in.
			keyBucketDict.Add("agreed_", this);
			keyBucketDict.Add("time_agreed_", this);
		}
	}
}
