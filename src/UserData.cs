using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// The player's saved values, in PlayerPrefs.
/// </summary>
public class UserData : Singleton<UserData>
{
	const string UnusedBallRequestsKey = "UnusedSocialBallRequests";

	/// <summary>
	/// How far the shown gem count is ahead of the saved balance while a transfer runs.
	/// </summary>
	int shownGemsOffset;

	public static string GetValueStr(string key, string def)
	{
		return PlayerPrefs.GetString(key, def);
	}

	public static int GetValueInt(string key, int def)
	{
		return PlayerPrefs.GetInt(key, def);
	}

	public static bool GetValueBool(string key, bool def)
	{
		return PlayerPrefs.GetInt(key, def ? 1 : 0) == 1;
	}

	public static void SetValue(string key, string value, bool save)
	{
		PlayerPrefs.SetString(key, value);
		if (save)
		{
			PlayerPrefs.Save();
		}
	}

	public static void SetValue(string key, int value, bool save)
	{
		PlayerPrefs.SetInt(key, value);
		if (save)
		{
			PlayerPrefs.Save();
		}
	}

	public static void SetValue(string key, bool value, bool save)
	{
		SetValue(key, value ? 1 : 0, save);
	}

	/// <summary>
	/// Made once and kept.
	/// </summary>
	public static string DeviceID
	{
		get
		{
			string id = GetValueStr("DeviceID", null);
			if (id == null)
			{
				id = Guid.NewGuid().ToString("N");
				SetValue("DeviceID", id, true);
			}
			return id;
		}
	}

	/// <summary>
	/// The count shown to the player: the saved balance, less what a running transfer has moved.
	/// </summary>
	public int Gems
	{
		get { return GetValueInt("Gems", 0) + shownGemsOffset; }
	}

	/// <summary>
	/// onlyVisual moves only the shown count (a transfer's ticks); otherwise the saved balance
	/// changes and the shown count catches up with it.
	/// </summary>
	public void IncrementGems(int amount, bool onlyVisual = true)
	{
		if (onlyVisual)
		{
			shownGemsOffset += amount;
		}
		else
		{
			SetValue("Gems", GetValueInt("Gems", 0) + amount, true);
			shownGemsOffset = 0;
		}
	}

	public int Lives
	{
		get { return GetValueInt("Lives", 5); }
	}

	public void AddLives(int amount, bool onlyVisual)
	{
		SetValue("Lives", Lives + amount, !onlyVisual);
	}

	public string FirstName
	{
		get { return GetValueStr("FirstName", string.Empty); }
	}

	public void AddUnusedSocialBallRequest(SocialRequest request)
	{
		SetValue(UnusedBallRequestsKey, string.Join(",", GetUnusedSocialBallRequests().Concat(new string[] { request.Id })), true);
	}

	public string[] GetUnusedSocialBallRequests()
	{
		return GetValueStr(UnusedBallRequestsKey, string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
	}
}
