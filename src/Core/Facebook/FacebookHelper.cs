/*
 * The game's view of the Facebook SDK.
 */
using Facebook.Unity;

namespace Core.Facebook
{
	public static class FacebookHelper
	{
		public static bool IsLoggedIn()
		{
			return FB.IsInitialized && FB.IsLoggedIn;
		}
	}
}
