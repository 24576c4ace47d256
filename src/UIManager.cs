using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stack of the open screens' ids, kept on the one UIManager object.
/// </summary>
public class UIManager : Singleton<UIManager>
{
	List<string> screens = new List<string>();

	/// <summary>
	/// The id pushed last and not yet popped; empty when none is open.
	/// </summary>
	public static string TopScreen
	{
		get
		{
			List<string> stack = Singleton<UIManager>.Instance.screens;
			return stack.Count > 0 ? stack[stack.Count - 1] : string.Empty;
		}
	}

	/// <summary>
	/// isPopup: true for the small in-game popups and dialogs, false for the full screens (store,
	/// login, requests). It is only a label; every screen goes on the same stack.
	/// </summary>
	public static void PushScreen(string screenId, bool isPopup = true)
	{
		Singleton<UIManager>.Instance.screens.Add(screenId);
	}

	public static void PopScreen()
	{
		List<string> stack = Singleton<UIManager>.Instance.screens;
		if (stack.Count > 0)
		{
			stack.RemoveAt(stack.Count - 1);
		}
	}

	public void ShowScreenInAppGems(string source)
	{
		InAppScreenController.ShowScreen(InAppScreenController.IAPScreenType.Gems, source);
	}
}
