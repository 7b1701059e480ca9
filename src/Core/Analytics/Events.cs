/*
 * Gathers the names of analytics events as public string constants, grouped by feature with
 * section comments: home menu buttons, game-over choices, challenge and adventure flow, ads,
 * purchases, social login, competitions, settings and consent popups. Nothing here sends anything;
 * the class only gives callers one shared spelling for each name. Because the members are const,
 * their values are copied into every compiled caller, so a changed value takes effect only where
 * the calling code is rebuilt.
 */
using UnityEngine;


namespace Core.Analytics
{
    /// <summary>
    /// Holds only constants and no instance state, so members are read as Events.NAME and nothing
    /// needs constructing.
    /// </summary>
    public class Events
    {
		public const string PLAY_PRESSED = "play_pressed";
		public const string AR_PRESSED = "ar_pressed";
		public const string CHALLENGE_PRESSED = "challenge_pressed";
		public const string RANKING_PRESSED = "ranking_pressed";
		public const string SHOP_PRESSED = "shop_pressed";
		public const string EXPERT_MODE_PRESSED = "expert_mode_pressed";
		public const string NO_ADS_PURCHASED = "no_ads_purchased";
		/// <summary>
		/// The value says home while the constant says button; the value is what gets recorded, so
		/// search by value when tracing an event back to this list.
		/// </summary>
		public const string RATE_US_BUTTON_PRESSED = "rate_us_home_pressed";

		public const string GAME_OVER_RETRY_PRESSED = "game_over_retry_pressed";
		public const string GAME_OVER_HOME_PRESSED = "game_over_home_pressed";
		/// <summary>
		/// Five game-over buckets follow; the numbers exist only in the names, and nothing in this
		/// class defines which score falls into which bucket.
		/// </summary>
		public const string GAME_OVER_SCORE_RANGE_20 = "game_over_score_range_20";
		public const string GAME_OVER_SCORE_RANGE_40 = "game_over_score_range_40";
		public const string GAME_OVER_SCORE_RANGE_80 = "game_over_score_range_80";
		public const string GAME_OVER_SCORE_RANGE_150 = "game_over_score_range_150";
		public const string GAME_OVER_SCORE_RANGE_MAX = "game_over_score_range_max";

		public const string REFILL = "refill";
		public const string REFILL_VIDEO = "refill_video";

		public const string TUTORIAL_FAILED = "tutorial_failed";
		public const string TUTORIAL_PLAYED = "tutorial_played";

		/// <summary>
		/// Two stat events that differ only by mode, endless or challenge, so the modes are logged
		/// under separate names.
		/// </summary>
		public const string DRAVOVIA_ENDLESS_STATS = "dravovia_endless_stats";
		public const string DRAVOVIA_CHALLENGE_STATS = "dravovia_challenge_stats";

		public const string DRAVOVIA_CHALLENGE_COMPLETE_LEVEL_SELECT = "dravovia_challenge_complete_level_select";
		public const string DRAVOVIA_CHALLENGE_COMPLETE_RETRY = "dravovia_challenge_complete_retry";
		public const string DRAVOVIA_CHALLENGE_FAILED = "dravovia_challenge_failed";
		public const string DRAVOVIA_CHALLENGE_FAILED_HOME = "dravovia_challenge_failed_home";
		public const string DRAVOVIA_CHALLENGE_FAILED_RESTART = "dravovia_challenge_failed_restart";
		public const string DRAVOVIA_CHALLENGE_STARTED = "dravovia_challenge_started";

        public const string CHALLENGE_EXTRA_BALLS_DISPLAYED = "challenge_extra_balls_displayed";
        public const string CHALLENGE_EXTRA_BALLS_ACCEPTED = "challenge_extra_balls_accepted";

        public const string DRAVOVIA_AD_BONUS_SPIN_SHOWN = "dravovia_ad_bonus_spin_shown";

        public const string DRAVOVIA_GAME_OVER_NEXT_OPTION = "dravovia_game_over_next_option";

		/// <summary>
		/// Expert-mode purchases are split by platform and by place, shop here and home screen
		/// further down, giving four distinct names for the same kind of purchase.
		/// </summary>
		public const string ANDROID_EXPERT_MODE_PURCHASED_SHOP = "android_expert_mode_purchased_shop";
		public const string IOS_EXPERT_MODE_PURCHASED_SHOP = "ios_expert_mode_purchased_shop";
		public const string SKIN_PURCHASED = "skin_purchased";

		public const string EXPERT_MODE_NO_THANKS = "expert_mode_no_thanks";
		public const string ANDROID_EXPERT_MODE_PURCHASED_HOME = "android_expert_mode_purchased_home";
		public const string IOS_EXPERT_MODE_PURCHASED_HOME = "ios_expert_mode_purchased_home";

		public const string PAUSE_MENU_SOUND = "pause_menu_sound";
		public const string SETTINGS_OPENED = "settings_opened";

		public const string DAILY_CHALLENGE_STATS = "daily_challenge_stats";
		public const string DAILY_CHALLENGE_STATS_BUTTON = "daily_challenge_stats_button";

		/// <summary>
		/// Constant and value differ in wording (shown versus popup); only the value is recorded.
		/// </summary>
		public const string FORCE_UPGRADE_SHOWN = "forced_upgrade_popup";

		public const string PUSH_NOTIFICATIONS_ACCEPTED_IOS = "push_notifications_accepted_ios";

		public const string NEW_GAME_INSTALLATION = "new_game_installation";
		public const string SESSION_LENGTH = "session_length";

		/// <summary>
		/// Short values that differ from their constant names: UI_SCREEN records uiscreen and
		/// UI_BUTTON records uiselect.
		/// </summary>
		public const string UI_SCREEN = "uiscreen";
		public const string UI_BUTTON = "uiselect";


		//Fabric Events
		public const string IMAGE_OVER_SIZE_LIMIT = "imageOverSizeLimit";

		//Ad Events
		public const string AD_INTERSTITIAL_DISPLAYED = "ad_interstitial_displayed";
		/// <summary>
		/// Interstitial outcomes are split so that a failed display and an ad that was never loaded
		/// are logged under different names.
		/// </summary>
		public const string AD_INTERSTITIAL_SHOW_FAILED = "ad_interstitial_show_failed";
        public const string AD_INTERSTITIAL_NOT_LOADED = "ad_interstitial_not_loaded";

		public const string AD_REWARD_DISPLAYED = "ad_reward_displayed";

		public const string AD_INTERSTITIAL_CLOSED = "ad_interstitial_closed";
		public const string AD_INTERSTITIAL_CLICKED = "ad_interstitial_clicked";

		public const string AD_REWARD_CLOSED = "ad_reward_closed";
		public const string AD_REWARD_REWARDED = "ad_reward_rewarded";
		public const string AD_REWARD_SKIPPED = "ad_reward_skipped";
		public const string AD_REWARD_FAILED = "ad_reward_failed";

		public const string AD_BANNER_CLICKED = "ad_banner_clicked";

		public const string AD_VIDEO_CONTINUE = "ad_video_continue";
		public const string NO_ADS_PRESSED = "no_ads_pressed";

		//KPIs
		public const string AD_ATTRIBUTION = "adAttribution";
		/// <summary>
		/// This group mixes casing: adAttribution and adAttributionAnonPlayer are camelCase and
		/// AdWatched starts upper case, unlike the snake_case names elsewhere, so the strings must
		/// be used exactly as written.
		/// </summary>
		public const string AD_ATTRIBUTION_ANON_PLAYER = "adAttributionAnonPlayer";
		public const string AD_WATCHED = "AdWatched";

		public const string APPSFLYER_PRODUCT_PURCHASED = "appsflyer_product_purchased"; 
		public const string PURHCASED_PRODUCT = "purchased_product"; 
		public const string EVRARIO_PURCHASE_SPEND = "evrario_purchase_spend";

		//Every Play Events
		public const string EVERYPLAY_REPLAY_MOMENT_CLICKED = "replay_moment_clicked";
		/// <summary>
		/// Both values start with replay_moment rather than everyplay, so they do not share the
		/// constant names' prefix.
		/// </summary>
		public const string EVERYPLAY_MOMENT_SHARED = "replay_moment_shared";

		//Dravovia Specific
		public const string GAME_OVER = "game_over";

		public const string ADVENTURE_RETRY = "adventure_retry";
		public const string ADVENTURE_HOME = "adventure_home";
		public const string ADVENTURE_NEXT = "adventure_next";
		public const string LEVEL_SKIPPED = "level_skipped";
		public const string ADVENTURE_PRESSED = "adventure_pressed";

		//Facebook Login
		public const string FACEBOOK_LOGIN_SUCCESS = "facebook_login_success";
		public const string FACEBOOK_LOGIN_FAIL = "facebook_login_fail";
		/// <summary>
		/// MOMENT_SHARED records moment_shared, not the replay_moment_shared of
		/// EVERYPLAY_MOMENT_SHARED, so the two are logged as separate events.
		/// </summary>
		public const string MOMENT_SHARED = "moment_shared";

		public const string AMBIENT_VIDEO_CLICK = "ambient_video_clicked";

		/// <summary>
		/// BANNER_ADD_CLICK records ellavio_banner_clicked; the next three use intersitial in both
		/// constant and value, so callers must use that spelling.
		/// </summary>
		public const string BANNER_ADD_CLICK = "ellavio_banner_clicked";
		public const string ELLAVIO_INTERSITIAL_DISPLAYED = "ellavio_intersitial_displayed";
		public const string ELLAVIO_INTERSITIAL_CLICKED = "ellavio_intersitial_clicked";
		public const string ELLAVIO_INTERSITIAL_CLOSED = "ellavio_intersitial_closed";

		//Apps flyer
		public const string NATIVE_RATEAPP_SHOW = "native_rateapp_show";
		public const string RATE_US_PRESSED = "rate_us_pressed";

		//Competition Analytics
		public const string COMPETITION_ACKNOWLEDGED = "competition_acknowledged";
		public const string COMPETITION_PICKED_TEAM = "competition_picked_team";
		public const string COMPETITION_STATS_PRESSED = "competition_stats_pressed";
		public const string COMPETITION_PRIZE_CLAIMED = "competition_prize_claimed";
		public const string COMPETITION_PERSONAL_GOAL_ACHIEVED = "competition_personal_goal_achieved";

		//XP Analytics
		public const string DOUBLE_XP_DISPLAYED = "double_xp_displayed";
		public const string DOUBLE_XP_ACCEPTED = "double_xp_accepted";

		//Prize Screen Analytics
		public const string PRIZE_AWARDED = "prize_awarded";
		public const string PRIZE_REROLL = "prize_reroll";

		//Cosmetcis
		public const string COSMETICS_PRESSED = "cosmetics_pressed";
		/// <summary>
		/// The value begins costmetics while the constant begins COSMETICS, so a search by one
		/// spelling will not find the other.
		/// </summary>
		public const string COSMETICS_CHANGED = "costmetics_changed";

		//Offers
		public const string SPECIAL_OFFER_POPUP = "special_offer_popup";

		//Settings
		public const string EMAIL_FEEDBACK_CLICKED = "email_feedback_clicked";
		public const string FACEBOOK_CLICKED = "facebook_clicked";
		public const string TWITTER_CLICKED = "twitter_clicked";
		public const string SOUND_TOGGLED = "sound_toggled";
		public const string HAPTIC_TOGGLED = "haptic_toggled";

		// GDPR Messages
		public const string GDPR_POPUP_SHOWN				= "gdpr_popup_shown";
		public const string GDPR_LINK_PRESSED				= "gdpr_link_pressed";
		public const string GDPR_NO_THANKS_PRESSED			= "gdpr_no_thanks_pressed";
		public const string GDPR_I_AGREE_OK_PRESSED			= "gdpr_I_agree_ok_pressed";
	}
}
