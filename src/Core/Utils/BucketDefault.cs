namespace Core.Utils
{
	/// <summary>
	/// Everything no other bucket owns.
	/// </summary>
	public class BucketDefault : BucketBase
	{
		private const string BUCKET_KEY = "BUCKET_DEFAULT";

		public override string GetBucketKey()
		{
			return BUCKET_KEY;
		}
	}
}
