/*
 * A button component that records a click event and queues an invite flow through ActionManager.
 * Logged-out users first get the login dialog, and if that leaves them logged in, the
 * invite-friends popup is queued afterwards. Logged-in users get the popup directly.
 */
using UnityEngine;

//-----------------------------------------------------
public class InviteFriendsSingleButton : MonoBehaviour {
	public MAButton InviteFriendsButton;
	public string ScreenSource;
	
//-----------------------------------------------------	
	void OnEnable () {
		// Subscribing on enable and unsubscribing on disable keeps a disabled button from
		// triggering invites and avoids stacking handlers on re-enable.
		InviteFriendsButton.OnClicked += HandleOnInviteFriendsClicked;
	}
	
//-----------------------------------------------------	
	void OnDisable () {
		InviteFriendsButton.OnClicked -= HandleOnInviteFriendsClicked;
	}
	
//-----------------------------------------------------
    void HandleOnInviteFriendsClicked(GameObject gameObject) {
        // An empty ScreenSource falls back to "leaderboard", which tracks
        // "leaderboard_invite_friends_clicked".
        string source = "leaderboard";
        if (!string.IsNullOrEmpty(ScreenSource))
        {
            source = ScreenSource;
        }
        Singleton<AnalyticsManager>.Instance.Track(source + "_invite_friends_clicked");

        Singleton<ActionManager>.Instance.HandleActionSynced(ShowInvite);
	}
	
//-----------------------------------------------------	
	void ShowInvite(System.Action onComplete)
	{
		if(Singleton<SocialManager>.Instance.IsLoggedInVisual == false)
		{
            // onComplete runs first, so the current queued action ends before
            // OnLoginDialogComplete queues the popup as a new action.
            FacebookLoginController.ShowCheckVersion(ScreenSource, () => { onComplete(); OnLoginDialogComplete(); });
		}
		else
		{
            FacebookRequestsController.ShowPop(InboxPopup.MessageWindowType.InviteFriends, ScreenSource, onComplete);
		}
	}

    //-----------------------------------------------------	
    void OnLoginDialogComplete()
	{
        if (Singleton<SocialManager>.Instance.IsLoggedInVisual)
        {
            Singleton<ActionManager>.Instance.HandleActionSynced((System.Action onComplete) =>
            {
                // This follow-up popup is tagged with source "map", whatever ScreenSource holds.
                FacebookRequestsController.ShowPop(InboxPopup.MessageWindowType.InviteFriends, "map", onComplete);
            });
        }
	}
	
}
