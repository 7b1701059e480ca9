/*
 * The challenge map: a chunk of level tiles for each world, each behind a star gate that stays shut
 * until the zone before it holds enough stars. A tile of an unlocked level starts that level on the
 * gameplay screen, as the level list does. The XP bar shows above the map.
 */
using System.Collections.Generic;
using DravoviaServerObjects;
using UnityEngine;

public class ChallengeMapScreen : UI.XPBarScreen
{
	[SerializeField]
	private MapChunk m_chunkPrefab;

	[SerializeField]
	private Transform m_chunkContainer;

	private List<MapChunk> m_chunks = new List<MapChunk>();

	protected override void OnEnable()
	{
		base.OnEnable();
		BuildMap();
	}

	private void BuildMap()
	{
		foreach (MapChunk chunk in m_chunks)
			Destroy(chunk.gameObject);
		m_chunks.Clear();

		DravoviaLevel[] levels = LevelManager.Instance.GetLevelSettings(false);
		DravoviaWorld[] worlds = LevelManager.Instance.GetWorldSettings();
		if (levels == null || worlds == null)
			return;

		string cup = LevelManager.Instance.GetCurrentCup().Identifier;
		for (int i = 0; i < worlds.Length; i++)
		{
			MapChunk chunk = Instantiate(m_chunkPrefab, m_chunkContainer, false);
			chunk.Configure(levels, worlds, cup, i, OnLevelClicked, null);
			m_chunks.Add(chunk);
		}
	}

	public MapChunk GetChunk(int index)
	{
		return m_chunks[index];
	}

	private void OnLevelClicked(int level)
	{
		GameplayScreen gameplayScreen = (GameplayScreen)DravoviaScreenManager.PushScreen(ScreenID.GAMEPLAY_SCREEN);
		LevelManager.Instance.SetGameMode(LevelManager.GameMode.CHALLENGE);
		Arena arena = LevelManager.Instance.LoadChallengeLevel(level, LevelManager.Instance.GetCurrentCupIndex(), false);
		gameplayScreen.Configure(arena, false);
		gameplayScreen.TryShowExtraBalls();
	}
}
