/*
 * Rules read from the game settings that more than one piece of the game asks.
 */
public static class GameSettingsUtils
{
	/// <summary>Whether the challenge spout's extra balls come without a video.</summary>
	public static bool ShouldGiveFreeChallengeSpout()
	{
		return DravoviaGameSettingsManager.Instance.GetGameSettings().freeChallengeSpout;
	}
}
