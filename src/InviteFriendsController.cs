using System;

/// <summary>
/// Picks the invite channel by name (e.g. the setting "invite_leaderboard_behavior"). The e-mail,
/// WhatsApp and SMS helpers hand off to another app at once, so onComplete follows them directly;
/// Messenger and the invite list call it when they are done.
/// </summary>
public static class InviteFriendsController
{
	public static void ShowControllerByBehaviour(string source, string behaviour, Action onComplete)
	{
		switch (behaviour)
		{
			case "facebook":
				FacebookInviteHelper.InviteByFacebook(source, onComplete);
				return;
			case "email":
				EmailInviteHelper.InviteByEmail(source);
				break;
			case "whatsapp":
				WhatsappInviteHelper.InviteByWhatsApp(source);
				break;
#if UNITY_ANDROID
			case "sms":
				SMSInviteHelper.InviteBySMS(source);
				break;
#endif
			default:
				FacebookRequestsController.ShowPop(InboxPopup.MessageWindowType.InviteFriends, source, onComplete);
				return;
		}

		onComplete();
	}
}
