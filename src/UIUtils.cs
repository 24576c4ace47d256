using UnityEngine;

/// <summary>
/// The loading overlay: one "Loading" object while shown.
/// </summary>
public static class UIUtils
{
	static GameObject loading;

	public static void ShowLoading()
	{
		if (loading == null)
		{
			loading = new GameObject("Loading");
		}
	}

	public static void HideLoading()
	{
		if (loading != null)
		{
			GameObject.Destroy(loading);
			loading = null;
		}
	}
}
