namespace Core.Utils
{
	/// <summary>
	/// The vibration state.
	/// </summary>
	public class BucketHaptic : BucketBase
	{
		private const string BUCKET_KEY = "BUCKET_HAPTIC";

		public override string GetBucketKey()
		{
			return BUCKET_KEY;
		}
	}
}
