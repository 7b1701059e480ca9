namespace Core.Utils
{
	/// <summary>
	/// The ads pacing state.
	/// </summary>
	public class BucketAds : BucketBase
	{
		private const string BUCKET_KEY = "BUCKET_ADS";

		public override string GetBucketKey()
		{
			return BUCKET_KEY;
		}
	}
}
