using System.Collections.Generic;

namespace Core.Utils
{
	/// <summary>
	/// The bank and inventory changes made on the device and not yet taken by the server.
	/// </summary>
	public class BucketBank : BucketBase
	{
		private const string BUCKET_KEY = "BUCKET_BANK";

		public override string GetBucketKey()
		{
			return BUCKET_KEY;
		}

		public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
		{
			base.AddKeys(keyBucketDict);
			keyBucketDict.Add("mutation_history", this);
		}
	}
}
