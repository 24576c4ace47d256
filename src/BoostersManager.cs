using System.Collections.Generic;

/// <summary>
/// The boosters' texts, icons and prices (remote settings, with defaults) and the player's count
/// of each (UserData, under the booster's name).
/// </summary>
public class BoostersManager : Singleton<BoostersManager>
{
	/// <summary>
	/// Default title and info per booster name.
	/// </summary>
	static readonly Dictionary<string, string[]> defaults = new Dictionary<string, string[]>
	{
		{ "BigBallBooster", new string[] { "Big Ball", "Your next ball is twice as big!" } },
		{ "GhostBooster", new string[] { "Ghost Ball", "Your next ball passes through the pegs!" } },
		{ "ThreeBallsBooster", new string[] { "Three Balls", "Shoot three balls at once!" } },
		{ "LaserBooster", new string[] { "Laser Aim", "See where your ball goes before you shoot!" } },
	};

	public string GetBoosterTitle(string boosterName)
	{
		return SettingsData.GetDefault(boosterName.ToLower() + "_title", defaults[boosterName][0]);
	}

	public string GetBoosterInfo(string boosterName)
	{
		return SettingsData.GetDefault(boosterName.ToLower() + "_info", defaults[boosterName][1]);
	}

	/// <summary>
	/// A Resources path.
	/// </summary>
	public string GetBoosterSpritePath(string boosterName)
	{
		return "Boosters/" + boosterName;
	}

	public int GetBoosterAmountToBuy(string boosterName)
	{
		return SettingsData.GetDefaultInt(boosterName.ToLower() + "_amount", 3);
	}

	public int GetBoosterGemsCost(string boosterName)
	{
		return SettingsData.GetDefaultInt(boosterName.ToLower() + "_price", 15);
	}

	public int GetBoosterCount(string boosterName)
	{
		return UserData.GetValueInt(boosterName, 0);
	}

	public void SetBoosterCount(string boosterName, int count)
	{
		UserData.SetValue(boosterName, count, true);
	}
}
