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
	/// No caller fixes what the flag means, so it is not used; every screen goes on the same stack.
	/// </summary>
	public static void PushScreen(string screenId, bool isPopup = true)
	{
		Singleton<UIManager>.Instance.screens.Add(screenId);
	}

	public static void PopScreen()
	{
		List<string> stack = Singleton<UIManager>.Instance.screens;
		stack.RemoveAt(stack.Count - 1);
	}

	public void ShowScreenInAppGems(string source)
	{
		InAppScreenController.ShowScreen(InAppScreenController.IAPScreenType.Gems, source);
	}
}
