using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The player's social side: sign-in through the provider, the one-time login reward, the friends
/// and scores loaded after it, and the texts of outgoing requests. A successful sign-in is
/// announced once the friends have loaded; scores load last, since a score row needs its friend.
/// </summary>
public class SocialManager : Singleton<SocialManager>
{
	public static event Action<bool> OnFacebookLogin;

	public static string OutboxGiveLifeText { get; private set; }
	public static string OutboxGiveBallText { get; private set; }
	public static string OutboxAskWorldUnlockText { get; private set; }
	public static string OutboxGiveWorldUnlockText { get; private set; }

	private ISocialProvider provider = new ViberSocialProvider();
	private FriendsDataHelper friends = new FriendsDataHelper();
	private ScoresDataHelper scores = new ScoresDataHelper();
	private bool loggedIn;

	public static bool IsLoggedIn
	{
		get { return Singleton<SocialManager>.Instance.loggedIn; }
	}

	public ISocialProvider Provider
	{
		get { return provider; }
	}

	public FriendsDataHelper Friends
	{
		get { return friends; }
	}

	public ScoresDataHelper Scores
	{
		get { return scores; }
	}

	public bool IsLoggedInVisual
	{
		get { return loggedIn; }
	}

	/// <summary>
	/// Empty while signed out.
	/// </summary>
	public string UserName
	{
		get { return loggedIn ? provider.Name : string.Empty; }
	}

	public string UserFbId
	{
		get { return provider.UserID; }
	}

	/// <summary>
	/// A failed attempt leaves an earlier sign-in in place; OnFacebookLogin gets the result either way.
	/// </summary>
	public void Login(string source)
	{
		provider.Login(isSuccess =>
		{
			if (isSuccess)
			{
				loggedIn = true;
				UserData.SetValue("UserID", provider.UserID, true);
				UserData.SetValue("FirstName", provider.FirstName, true);

				if (!UserData.GetValueBool("ReceivedGemsForLoggingIn", false))
				{
					UserData.SetValue("ReceivedGemsForLoggingIn", true, true);
					Singleton<UserData>.Instance.IncrementGems(SettingsData.GetDefaultInt("fb_login_gems_reward", 5), false);
				}

				RefreshInboxOutboxTexts();
				provider.GetFriends(OnFriendsLoaded);
			}
			else if (OnFacebookLogin != null)
				OnFacebookLogin(false);
		});
	}

	private void OnFriendsLoaded(bool isSuccess, List<FacebookUser> loaded)
	{
		friends.Load(isSuccess, loaded);

		if (OnFacebookLogin != null)
			OnFacebookLogin(true);

		Singleton<PengiClient>.Instance.GetScores(scores.Load);
	}

	/// <summary>
	/// Asynchronous; the sprite is null when there is no picture, and userData comes back with it.
	/// </summary>
	public void GetImage(string fbId, Action<Sprite, object> callback, object userData, int width, int height)
	{
		provider.GetProfilePicture(fbId, width, height, texture => callback(texture == null ? null : new Sprite { name = fbId }, userData));
	}

	public bool IsLoggedInGooglePlayGames()
	{
		return SA_Singleton<GooglePlayConnection>.instance.IsConnected;
	}

	/// <summary>
	/// The life and ball texts get the player's first name here; the world unlock texts keep {0},
	/// which SocialRequestsManager fills.
	/// </summary>
	public static void RefreshInboxOutboxTexts()
	{
		string firstName = Singleton<UserData>.Instance.FirstName;
		OutboxGiveLifeText = string.Format(SettingsData.GetDefault("outbox_give_life_text", "{0} sent you a life!"), firstName);
		OutboxGiveBallText = string.Format(SettingsData.GetDefault("outbox_give_ball_text", "{0} sent you a free ball!"), firstName);
		OutboxAskWorldUnlockText = SettingsData.GetDefault("outbox_ask_world_unlock_message", "{0} needs your help to unlock a new world!");
		OutboxGiveWorldUnlockText = SettingsData.GetDefault("outbox_give_world_unlock_message", "{0} helped you unlock a new world!");
	}
}
