/*
 * Downloads a versioned settings JSON when the object initialises and passes its text to
 * subscribers of a static event. Init appends a random query number to the URL and then starts a
 * coroutine. If the request fails or its text is empty, the coroutine waits, doubles the delay and
 * starts a fresh coroutine, so it keeps retrying until text arrives. The delay is static and is never
 * reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core.Utils;
using UnityEngine.Networking;

public class S3Manager : MonoSingleton<S3Manager>
{
	private string S3_GAME_SETTINGS_URL = "https://storage.example/live/Dravovia/DravoviaConfig-" + GetApplicationVersion() + ".json?random=";
	
	public delegate void RecievedGameSettingsDelegate(string data);
	public static event RecievedGameSettingsDelegate OnRecievedGameSettings;
	public static void SendReceivedGameSettingsEvent(string data)
	{
		if(OnRecievedGameSettings != null)
		{
			OnRecievedGameSettings(data);
		}
	}

	public delegate void RecievedChallengesDelegate(string data);
	public static event RecievedChallengesDelegate OnRecievedChallenges;
	public static void SendReceivedChallengesEvent(string data)
	{
		if(OnRecievedChallenges != null)
		{
			OnRecievedChallenges(data);
		}
	}

	protected override void Init() {
		// The number is appended only once, so every retry in a session requests the same URL.
		S3_GAME_SETTINGS_URL += UnityEngine.Random.Range(1000000, 9000000);
		RequestGameSettings();
	}

	public void RequestGameSettings()
	{
		StartCoroutine(RequestGameSettingsFromS3());
	}

	/// <summary>
	/// Request Game Settings, but if they're not there (e.g. network is dead), keep trying!
	/// </summary>
	/// <returns>The game settings from s3.</returns>
	public IEnumerator RequestGameSettingsFromS3()
	{
		using WWW s3Request = new WWW(S3_GAME_SETTINGS_URL);
		yield return s3Request;

		if(string.IsNullOrEmpty(s3Request.error) && !string.IsNullOrEmpty(s3Request.text))
		{
			SendReceivedGameSettingsEvent(s3Request.text);
		}
		else
		{
			yield return new WaitForSeconds(s_waitTime);
			// After successive failed attempts the waits run 1000, 2000, then 4000 seconds.
			s_waitTime *= 2.0f;
			RequestGameSettings();
		}
	}

	private static float s_waitTime = 1000;

	public static string GetApplicationVersion()
	{
		string appVersion = "1.1.8.3542";
		return appVersion;
	}

	private static string CalculateVersion(string version, string suffix)
	{
		string[] versionParts = version.Split('.');
		// Only four-part versions lose their last part, so "1.1.8.3542" with suffix "x" gives
		// "1.1.8x". Any other shape just has the suffix appended.
		if (versionParts.Length == 4)
		{
			version = string.Empty;
			for (int i = 0; i < versionParts.Length - 1; ++i)
			{
				if (i > 0)
				{
					version += ".";
				}
				version += versionParts[i];
			}
		}
		version += suffix;
		return version;
	}
}
