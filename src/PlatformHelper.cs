public static class PlatformHelper
{
	/// <summary>
	/// Asks the device whether an app handles the URL.
	/// </summary>
	public static bool CanOpenURL(string url)
	{
		return AndroidUtil.Activity.Call<bool>("canOpenURL", url);
	}
}
