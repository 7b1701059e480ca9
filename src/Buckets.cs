/*
 * Groups save keys into named persistence buckets derived from BucketBase. Each bucket returns its
 * own bucket name from GetBucketKey. In AddKeys it maps the key constants it owns to itself, in a
 * dictionary shared by every bucket, so a key lookup yields the bucket that owns it.
 * Dictionary.Add throws on a duplicate key, so a given key string can be registered by one bucket
 * only.
 */
using System.Collections.Generic;
using Core.Utils;
using Evrario.Data;
using UnityEngine;

public class BucketDailyChallenges : BucketBase
{
	private const string BUCKET_KEY = "DAILY_CHALLENGES";
	public const string CHALLENGE_TIME = "daily_challenge_time_";
	public const string CHALLENGE_BALLS = "daily_challenge_balls_";
	public const string CHALLENGE_POPUP_SHOWN = "daily_challenge_popup_shown_";
	public const string BEST_RANK = "best_rank";
	public const string TOP_5 = "top_5";
	public const string TOP_10 = "top_10";
	public const string TOP_100 = "top_100";
	public const string TOP_1000 = "top_1000";

	/// <summary>
	/// Registers the daily-challenge keys. The date-scoped ones are read and written by
	/// DailyChallenges with the long date string passed as a second argument.
	/// </summary>
	public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		keyBucketDict.Add(CHALLENGE_TIME, this);
		keyBucketDict.Add(CHALLENGE_BALLS, this);
		keyBucketDict.Add(CHALLENGE_POPUP_SHOWN, this);
		keyBucketDict.Add(TOP_5, this);
		keyBucketDict.Add(TOP_10, this);
		keyBucketDict.Add(TOP_100, this);
		keyBucketDict.Add(TOP_1000, this);
	}

	public override string GetBucketKey()
	{
		return BUCKET_KEY;
	}
}

public class BucketGameplay : BucketBase
{
	private const string BUCKET_KEY = "BUCKET_GAMEPLAY";
	public const string LEVEL_FAILS = "level_fails_";
	public const string LEVEL_RETRIES = "level_retries_";
	public const string DIFFICULTY_LEVEL = "difficulty_level_";
	public const string WINLOSE_COUNT = "win_lose_count_";
	public const string NUMBER_OF_LEVELS_SINCE_FREE_PRIZE_SHOWN = "number_of_levels_since_free_prize_shown";
	public const string EXTRA_BALLS_LEVEL_PLAYED = "extra_balls_level_played_";

	public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		keyBucketDict.Add(LEVEL_RETRIES, this);
		keyBucketDict.Add(DIFFICULTY_LEVEL, this);
		keyBucketDict.Add(WINLOSE_COUNT, this);
		keyBucketDict.Add(NUMBER_OF_LEVELS_SINCE_FREE_PRIZE_SHOWN, this);
		keyBucketDict.Add(EXTRA_BALLS_LEVEL_PLAYED, this);
	}

	public override string GetBucketKey()
	{
		return BUCKET_KEY;
	}
}

public class BucketStats : BucketBase
{
	private const string BUCKET_KEY = "BUCKET_STATS";
	public const string SESSIONS_PLAYED = "sessions_played";
	public const string SESSIONS_PLAYED_THIS_VERSION = "sessions_played_this_version";

	public override string GetBucketKey()
	{
		return BUCKET_KEY;
	}

	/// <summary>
	/// Calls the base registration first and then adds the two session counters; registering either
	/// key a second time would make Add throw.
	/// </summary>
	public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		base.AddKeys(keyBucketDict);

		keyBucketDict.Add(SESSIONS_PLAYED, this);
		keyBucketDict.Add(SESSIONS_PLAYED_THIS_VERSION, this);
	}

	/// <summary>
	/// After the base class has processed the loaded data, resets the per-version session count to
	/// zero when data exists and the server reports a new version. The overall sessions count is
	/// kept as it was.
	/// </summary>
	protected override void ProcessDataFromDisk()
	{
		base.ProcessDataFromDisk();

		if (m_data != null && MonoSingleton<DravoviaServer>.Instance.IsNewVersion)
		{
			SetValue(SESSIONS_PLAYED_THIS_VERSION, 0);
		}
	}
}

public class BucketXpData : BucketBase
{
	private const string BUCKET_KEY = "BUCKET_XP_DATA";
	public const string XP_DATA = "xp_data";

	public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		keyBucketDict.Add(XP_DATA, this);
	}

	public override string GetBucketKey()
	{
		return BUCKET_KEY;
	}
}
