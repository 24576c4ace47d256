using UnityEngine;
using System;

/// <summary>
/// The rewarded invites popup: the invite list, with the gems each joining friend earns
/// ("gems_for_invite"). Loaded additively by ShowPop; static fields carry the arguments across
/// the load, as in FacebookRequestsController. onComplete runs when it closes.
/// </summary>
public class FacebookInvitesController : MonoBehaviour
{
	private const string ScreenID = "FacebookInvites";

	public GameObject ScreenHolder;
	public MAButton CloseButton;
	public tk2dTextMesh RewardText;
	public InboxPopup Inbox;

	private Action onCompleteAction;

	static private Action onComplete;

	void Awake()
	{
		Inbox.Type = InboxPopup.MessageWindowType.InviteFriends;
		onCompleteAction = onComplete;
	}

	void OnEnable()
	{
		AppHelper.OnBackPressed += HandleOnBackPressed;
		CloseButton.OnClicked += HandleOnCloseClicked;
	}

	void OnDisable()
	{
		AppHelper.OnBackPressed -= HandleOnBackPressed;
		CloseButton.OnClicked -= HandleOnCloseClicked;
	}

	void Start()
	{
		UIManager.PushScreen(ScreenID, false);
		RewardText.text = string.Format(SettingsData.GetDefault("invite_reward_text", "Get {0} gems for every friend who joins!"), SettingsData.GetDefaultInt("gems_for_invite", 8));
		RewardText.Commit();
	}

	void HandleOnBackPressed()
	{
		HandleOnCloseClicked(null);
	}

	void HandleOnCloseClicked(GameObject gameObject)
	{
		UIManager.PopScreen();
		ScreenHolder.SetActive(false);
		Destroy(ScreenHolder);

		if (onCompleteAction != null)
			onCompleteAction();
	}

	static public void ShowPop(string source, Action onComplete)
	{
		FacebookInvitesController.onComplete = onComplete;
		InboxPopup.CurrentScreenSource = source;
		Application.LoadLevelAdditive(ScreenID);
	}
}
