using System;

/// <summary>
/// Where the free gems button shows and what it opens, per placement, from the remote settings.
/// </summary>
public class OffersManager : Singleton<OffersManager>
{
	public bool ShowOfferWallButtonOnMap
	{
		get { return SettingsData.GetDefaultBool("offerwall_button_map", false); }
	}

	public bool ShowOfferWallButtonInStore
	{
		get { return SettingsData.GetDefaultBool("offerwall_button_store", false); }
	}

	public FreeGemsMode DialogModeMap
	{
		get { return GetMode("free_gems_mode_map"); }
	}

	public FreeGemsMode DialogMoreStore
	{
		get { return GetMode("free_gems_mode_store"); }
	}

	FreeGemsMode GetMode(string key)
	{
		return (FreeGemsMode)Enum.Parse(typeof(FreeGemsMode), SettingsData.GetDefault(key, "Dialog"), true);
	}
}
