/*
 * The consent request's content: the version of the terms, the text keys of the title, of each
 * paragraph and its link, and of how to take the consent back later. Set on the bootstrap in the
 * inspector; these defaults are the game's terms.
 */
using System;

namespace Core.GDPR
{
	[Serializable]
	public class GDPRData
	{
		[Serializable]
		public class BodyLink
		{
			public string bodyKey;
			public string linkKey;
			public string link;
		}

		public string version = "1";
		public string titleKey = "GDPR.Title";
		public BodyLink[] bodyLinks =
		{
			new BodyLink { bodyKey = "GDPR.Body", linkKey = "GDPR.PrivacyLink", link = "https://dravovia.example/privacy" },
			new BodyLink { bodyKey = "GDPR.Partners", linkKey = "GDPR.TermsLink", link = "https://dravovia.example/terms" }
		};
		public string revokeConsentIosKey = "GDPR.RevokeIos";
		public string revokeConsentAndroidKey = "GDPR.RevokeAndroid";
	}
}
