using UnityEngine;

/// <summary>
/// The game's start, held by the first scene: creates what the other scripts expect to find
/// already running.
/// </summary>
public class GameStart : MonoBehaviour
{
	void Awake()
	{
		// Raises AppHelper.OnBackPressed on the back key.
		new GameObject("AppHelper").AddComponent<AppHelper>();
		// Fetches the pending requests after each sign-in.
		SocialRequestsManager requestsManager = Singleton<SocialRequestsManager>.Instance;
		// FreeGemsController and FreeGemsDialogController find it to open the offer wall.
		new GameObject("MonetizationPlugin").AddComponent<MonetizationPlugin>();
	}
}
