using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The running game: the level being played, pause, sound effects and the values reported when a
/// level ends.
/// </summary>
public class GameManager : Singleton<GameManager>
{
	/// <summary>
	/// Raised by StartLevel once CurrentLevel holds the new level.
	/// </summary>
	public static event Action OnLevelStarted;

	/// <summary>
	/// The level being played; 0 while none is (on the map).
	/// </summary>
	public int CurrentLevel { get; set; }

	/// <summary>
	/// The last level on the map.
	/// </summary>
	public int MaxLevel
	{
		get { return SettingsData.GetDefaultInt("max_level", 60); }
	}

	Dictionary<string, string> gameEndValues = new Dictionary<string, string>();

	public void StartLevel(int level)
	{
		CurrentLevel = level;
		Debug.Log("Level " + level + " started");

		if (OnLevelStarted != null)
		{
			OnLevelStarted();
		}
	}

	public void SetGamePaused(bool paused)
	{
		Debug.Log(paused ? "Game paused" : "Game resumed");
	}

	public void PlayFx(AudioClip clip)
	{
		Debug.Log("PlayFx " + clip.name);
	}

	public void IncrementGameEndValue(string key, int amount)
	{
		string value;
		gameEndValues.TryGetValue(key, out value);
		SetGameEndValue(key, ((value == null ? 0 : int.Parse(value)) + amount).ToString());
	}

	public void SetGameEndValue(string key, string value)
	{
		gameEndValues[key] = value;
		Debug.Log("Game end value " + key + " = " + value);
	}

	/// <summary>
	/// The name players see for the next world to unlock, used in the world-unlock requests.
	/// </summary>
	public string GetCurrentLockedWorldPublicName()
	{
		return SettingsData.GetDefault("locked_world_name", "World 2");
	}
}
