/*
 * The game's settings manager: the remote config that S3Manager downloads becomes the game's
 * settings, which carry the framework's settings too.
 */
using Core.Utils;
using DravoviaServerObjects;
using Evrario;
using EvrarioObjects;
using UnityEngine;

public class DravoviaGameSettingsManager : GameSettingsManager
{
	public static new DravoviaGameSettingsManager Instance
	{
		get { return MonoSingleton<GameSettingsManager>.GetTypedInstance<DravoviaGameSettingsManager>(); }
	}

	protected override void Init()
	{
		base.Init();
		S3Manager.OnRecievedGameSettings += SetGameSettings;
		S3Manager.Instance.Touch();
	}

	protected override void OnDestroy()
	{
		S3Manager.OnRecievedGameSettings -= SetGameSettings;
		base.OnDestroy();
	}

	protected override GameSettings ParseGameSettings(string json)
	{
		return JsonUtility.FromJson<DravoviaGameSettings>(json);
	}

	public new DravoviaGameSettings GetGameSettings()
	{
		return (DravoviaGameSettings)base.GetGameSettings();
	}
}
