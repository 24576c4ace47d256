/*
 * Checks the sign-in screens, the invite helpers and the leaderboard by opening them from their
 * static entry points and clicking through them. Results are read from the logged native calls,
 * the analytics events, the rendered tree and the requests written to server.json. Each test
 * counts completion callbacks in the shared done field, so asserting done shows how many flows
 * have finished. InOrder checks that text appears in the tree in a given order, and Board respawns
 * the leaderboard for one level. The class runs its own cleanup before the fixture's, so every
 * test also fails on a logged exception.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Sign-in screens, invites and the leaderboard, and the rules they rest on.
/// </summary>
public class LoginInviteTests : GameTest, IDisposable
{
	/// <summary>
	/// The invite link expected at the end of invite messages.
	/// </summary>
	const string Url = "http://www.replacethis.com/invite";
	/// <summary>
	/// Counts completion callbacks across the flows of one test; xUnit makes a new instance for
	/// each test, so it starts at zero.
	/// </summary>
	int done;

	/// <summary>
	/// Reimplements IDisposable so this runs in place of the fixture's Dispose. It resets the
	/// static level that Board changes and fails on any logged exception, with the fixture's
	/// cleanup in finally so the data folder is removed even when that check fails.
	/// </summary>
	void IDisposable.Dispose()
	{
		HighScoreView.CurrentLevel = 1;
		try
		{
			Assert.DoesNotContain(Logs, l => l.StartsWith("Exception: "));
		}
		finally
		{
			Dispose();
		}
	}

	int Gems
	{
		get { return Singleton<UserData>.Instance.Gems; }
	}

	/// <summary>
	/// Matches log lines by their start, where GameTests accepts a match anywhere in the line.
	/// </summary>
	bool Logged(string start)
	{
		return Logs.Exists(l => l.StartsWith(start));
	}

	/// <summary>
	/// Each part is searched from the end of the previous match. For parts A and B in the tree
	/// xAyB, A is found at 1, the search resumes at 2 and B is found at 3; B before A would fail.
	/// </summary>
	void InOrder(params string[] parts)
	{
		string tree = Tree();
		int at = 0;
		foreach (string part in parts)
		{
			at = tree.IndexOf(part, at);
			Assert.True(at >= 0, part + " missing or out of order in\n" + tree);
			at += part.Length;
		}
	}

	void Board(int level)
	{
		// An existing board is destroyed and a frame is run so it is gone before the new one is
		// spawned for the new level.
		if (HighScoreView.Instance)
			UnityEngine.Object.Destroy(HighScoreView.Instance.gameObject);
		Frames(1);
		HighScoreView.CurrentLevel = level;
		Driver.Spawn<HighScoreView>();
		Frames(3);
	}

	/// <summary>
	/// Active hearts on the leaderboard's ranked rows.
	/// </summary>
	int Hearts()
	{
		// Only the span from FriendsTransform up to the player's own UserHighScoreObject is
		// counted, so only hearts on the ranked rows count.
		string tree = Tree();
		int start = tree.IndexOf("FriendsTransform");
		return Regex.Matches(tree.Substring(start, tree.IndexOf("UserHighScoreObject") - start), "SendLifeButton").Count;
	}

	JToken LastRequest()
	{
		// The newest request the game has written to server.json.
		return ReadJson("server.json")["requests"].Last();
	}

	[Fact]
	public void EmailInviteOpensEscapedMailto()
	{
		Setting("invite_title_email", "Tom & Jerry=fun");
		// Spaces, & and = in the title are percent-escaped, and the body holds the whole link
		// escaped, so the mailto URL keeps them as text.
		EmailInviteHelper.InviteByEmail("map");
		Assert.Contains("OpenURL mailto:?subject=Tom%20%26%20Jerry%3Dfun&body=Click%20here%20to%20play%3A%20http%3A%2F%2Fwww.replacethis.com%2Finvite", Logs);
	}

	[Fact]
	public void MessengerInviteElseList()
	{
		// With Messenger available the message goes out natively and the callback runs at once,
		// before any frame.
		Driver.SetAndroidAnswer("canSendFacebookMessage", true);
		FacebookInviteHelper.InviteByFacebook("map", () => done++);
		Assert.Contains("Android sendFacebookMessage Click here to play: Come play with me Click here to play: " + Url, Logs);
		Assert.Equal(1, done);

		// With invite rewards on and the network up, the link gains a d query value holding the
		// escaped device ID, plus a g value.
		Setting("invite_gives_reward", "1");
		FacebookInviteHelper.InviteByFacebook("map", () => done++);
		Frames(2);
		Assert.EndsWith(Url + "?d=" + Uri.EscapeDataString(UserData.DeviceID) + "&g=8", Logs.Last(l => l.StartsWith("Android sendFacebookMessage")));
		Assert.Equal(2, done);
		// Offline, the plain link is sent instead.
		Driver.SetNetwork(false);
		FacebookInviteHelper.InviteByFacebook("map", () => done++);
		Frames(2);
		Assert.EndsWith(" " + Url, Logs.Last(l => l.StartsWith("Android sendFacebookMessage")));
		Assert.Equal(3, done);

		Driver.SetNetwork(true);
		Setting("invite_gives_reward", "0");
		// Without Messenger the invite list opens; the three native sends were tracked, and
		// opening the list adds no event.
		Driver.SetAndroidAnswer("canSendFacebookMessage", false);
		FacebookInviteHelper.InviteByFacebook("map", () => done++);
		Frames(2);
		InOrder("FacebookRequests", "\"Invite your friends\"");
		Assert.Equal(new[] { "invite_facebook", "invite_facebook", "invite_facebook" }, Singleton<AnalyticsManager>.Instance.Events);
	}

	[Fact]
	public void LoginScreenSignsInAndCloses_V2_V3()
	{
		// The login screen gives 5 gems on sign-in, closes and runs the callback.
		FacebookLoginController.ShowCheckVersion("map", () => done++);
		Frames(2);
		Assert.True(Active("ViberLogin"));
		Click("LoginButton");
		Frames(6);
		Assert.True(SocialManager.IsLoggedIn);
		Assert.False(Active("ViberLogin"));
		Assert.Equal(1, done);
		Assert.Equal(5, Gems);
		Assert.Equal("", UIManager.TopScreen);

		// facebook_login_ver2 picks the V2 screen; Back closes it and runs the callback.
		Setting("facebook_login_ver2", "true");
		FacebookLoginController.ShowCheckVersion("map", () => done++);
		Frames(2);
		Assert.True(Active("FacebookLoginV2"));
		Back();
		Assert.False(Active("FacebookLoginV2"));
		Assert.Equal(2, done);

		// After sign-in, V3 goes on to the invites screen, and the callback waits until that
		// screen is closed.
		FacebookLoginController.Show("map", () => done++, "FacebookLoginV3");
		Frames(2);
		Click("LoginButton");
		Frames(6);
		Assert.False(Active("FacebookLoginV3"));
		Assert.True(Active("FacebookInvites"));
		Assert.Contains("\"Invite Noa to play!\"", Tree());
		Assert.Equal(2, done);
		Click("CloseButton");
		Assert.False(Active("FacebookInvites"));
		Assert.Equal(3, done);
	}

	[Fact]
	public void ThreeStepLoginWaitsForScores_InsistOffersGuest()
	{
		// With the last argument true, the screen stays up with Loading while the scores load and
		// closes only afterwards.
		FacebookLoginController.Show("map", () => done++, "FacebookLogin", true);
		Frames(2);
		Click("LoginButton");
		Assert.True(Active("ViberLogin"));
		Assert.True(Active("Loading"));
		Frames(6);
		Assert.False(Active("ViberLogin"));
		Assert.False(Active("Loading"));
		Assert.Equal(1, done);

		// splash_login_insist makes Close offer guest login instead, and confirming twice closes
		// the screen.
		Setting("splash_login_insist", "true");
		FacebookLoginController.Show("map", () => done++, "FacebookLogin", true);
		Frames(2);
		Click("CloseButton");
		Assert.True(Active("ViberLogin"));
		Assert.Contains("\"GUEST LOGIN\"", Tree());
		Click("ConfirmButton");
		Click("ConfirmButton");
		Frames(1);
		Assert.False(Active("ViberLogin"));
		Assert.Equal(2, done);
	}

	[Fact]
	public void RequestsPopupCloses_RewardedInvites()
	{
		SignIn();
		// The inbox lists the life Maya gave the player.
		FacebookRequestsController.ShowPop(InboxPopup.MessageWindowType.Inbox, "map", () => done++);
		Frames(3);
		InOrder("FacebookRequests", "\"Your Messages\"");
		Assert.Contains("Maya gave you a life!", Tree());
		Click("CloseButton");
		Assert.False(Active("FacebookRequests"));
		Assert.Equal(1, done);

		// With rewarded invites at 12 gems per friend, the invites screen opens instead of the
		// requests list and shows the reward text.
		Setting("invite_gives_reward", "1");
		Setting("gems_for_invite", "12");
		FacebookRequestsController.ShowPop(InboxPopup.MessageWindowType.InviteFriends, "map", () => done++);
		Frames(3);
		Assert.False(Active("FacebookRequests"));
		InOrder("FacebookInvites", "\"Get 12 gems for every friend who joins!\"", "\"Invite Noa to play!\"");
		Back();
		Assert.False(Active("FacebookInvites"));
		Assert.Equal(2, done);
	}

	[Fact]
	public void LeaderboardSignedOutThenRanked()
	{
		// Signed out, only the player's row shows, with a score of 0.
		Board(3);
		Assert.True(Active("NotConnectedGameObject"));
		Assert.False(Active("ConnectedGameObject"));
		InOrder("UserHighScoreObject", "ScoreText \"0\"");
		// Connecting ranks the friends by score, then the player unranked with 0, then two invite
		// rows.
		Click("ConnetButton");
		Frames(8);
		Assert.True(SocialManager.IsLoggedIn);
		Assert.True(Active("ConnectedGameObject"));
		Assert.False(Active("NotConnectedGameObject"));
		InOrder("\"Maya\"", "\"2600\"", "RankText \"1\"", "\"Yoni\"", "\"1300\"", "RankText \"2\"", "\"Omer\"", "\"800\"", "RankText \"3\"",
			"\"Dana\"", "ScoreText \"0\"", "RankText \"\"", "HighScoreInvitePrefab(Clone)", "HighScoreInvitePrefab(Clone)", "UserHighScoreObject");
		// Three hearts, one for each ranked friend.
		Assert.Equal(3, Hearts());

		Click("InviteFriendsButton");
		Assert.Contains("leaderboard_invite_friends_clicked", Singleton<AnalyticsManager>.Instance.Events);
		InOrder("FacebookRequests", "\"Invite Noa to play!\"", "\"Invite your friends\"");
	}

	[Fact]
	public void InviteButtonSignsInFirst()
	{
		// Signed out, the invite button asks for sign-in first; closing drops the invite, while
		// signing in goes on to the list.
		Driver.Spawn<InviteFriendsSingleButton>();
		Frames(1);
		Click("InviteFriendsButton");
		Assert.True(Active("ViberLogin"));
		Click("CloseButton");
		Frames(2);
		Assert.False(Active("ViberLogin"));
		Assert.False(Active("FacebookRequests"));

		Click("InviteFriendsButton");
		Assert.True(Active("ViberLogin"));
		Click("LoginButton");
		Frames(8);
		Assert.True(SocialManager.IsLoggedIn);
		Assert.False(Active("ViberLogin"));
		InOrder("FacebookRequests", "\"Invite Noa to play!\"", "\"Invite your friends\"");
	}

	[Fact]
	public void TwoStepGuestLogin()
	{
		// The first confirm picks guest and asks "Are you sure"; the second confirm completes the
		// flow.
		LoginTwoStepsController.ShowLogin(() => done++);
		Frames(1);
		Click("ConfirmButton");
		Assert.Contains("Are you sure you want to continue?\"", Tree());
		Click("ConfirmButton");
		Assert.Equal(1, done);
		Assert.True(LoginTwoStepsController.CanCloseWindow);

		LoginTwoStepsController.ShowLogin(() => done++);
		Frames(1);
		// Guest then Close cancels: the callback still runs, but the window can't close and the
		// player is not signed in.
		Click("ConfirmButton");
		Click("CloseButton");
		Assert.Equal(2, done);
		Assert.False(LoginTwoStepsController.CanCloseWindow);
		Assert.False(SocialManager.IsLoggedIn);

		LoginTwoStepsController.ShowLogin(() => done++);
		Frames(1);
		// Close at the first step signs in, showing Loading until sign-in completes.
		Click("CloseButton");
		Assert.True(Active("Loading"));
		Frames(8);
		Assert.True(SocialManager.IsLoggedIn);
		Assert.False(Active("Loading"));
		Assert.Equal(3, done);
		Assert.True(LoginTwoStepsController.CanCloseWindow);
		// Each choice logs a guest_login event, and the values after '=' record the order of
		// choices across the three runs.
		Assert.Equal(new[] { "guest", "yes", "guest", "cancel", "login" },
			Logs.Where(l => l.StartsWith("Analytics guest_login")).Select(l => l.Split('=')[1]));
	}

	[Fact]
	public void SmsInvite()
	{
		SMSInviteHelper.InviteBySMS("map");
		Assert.Contains("Android inviteBySms Come play with me: " + Url, Logs);
		Assert.Contains("invite_sms", Singleton<AnalyticsManager>.Instance.Events);
	}

	[Fact]
	public void WhatsAppInviteOrNotInstalled()
	{
		// The message is one query value: '#', '&' and '?' in it stay part of the text.
		Setting("invite_message_whatsapp", "Beat #1 score:");
		Setting("invite_url_whatsapp", "http://x.com/i?ref=7&ch=wa");
		Driver.SetAndroidAnswer("canOpenURL", true);
		WhatsappInviteHelper.InviteByWhatsApp("map");
		// The message and the link are escaped as one text value, so '#', '?' and '&' do not split
		// the whatsapp URL.
		Assert.Contains("OpenURL whatsapp://send?text=Beat%20%231%20score%3A%20http%3A%2F%2Fx.com%2Fi%3Fref%3D7%26ch%3Dwa", Logs);

		// When WhatsApp cannot open, no URL is opened and a not-installed dialog shows, tracked as
		// its own event.
		Driver.SetAndroidAnswer("canOpenURL", false);
		Logs.Clear();
		WhatsappInviteHelper.InviteByWhatsApp("map");
		Frames(1);
		Assert.False(Logged("OpenURL"));
		Assert.Contains("\"WhatsApp Messenger not installed\"", Tree());
		Assert.Equal(new[] { "invite_whatsapp", "invite_whatsapp_not_installed" }, Singleton<AnalyticsManager>.Instance.Events);
	}

	[Fact]
	public void SignInFailsOfflineOrWithoutAccount_GemsGivenOnce()
	{
		bool? result = null;
		Action<bool> heard = ok => result = ok;
		// The event is static, so the handler is removed in finally to keep it from outliving the
		// test.
		SocialManager.OnFacebookLogin += heard;
		try
		{
			int gems = Gems;
			// Offline, the attempt reports false without a notification, keeps the screen open and
			// gives no gems.
			Driver.SetNetwork(false);
			FacebookLoginController.ShowCheckVersion("map", () => done++);
			Frames(2);
			Click("LoginButton");
			Frames(2);
			Assert.False(result);
			Assert.False(SocialManager.IsLoggedIn);
			Assert.True(Active("ViberLogin"));
			Assert.False(Active("CanvasNativeNotification(Clone)"));
			Assert.Equal(gems, Gems);

			Driver.SetNetwork(true);
			Click("LoginButton");
			Frames(5);
			Assert.True(result);
			Assert.False(Active("ViberLogin"));
			Assert.Equal(gems + 5, Gems);
			// A second sign-in gives no more gems: the 5-gem reward comes once.
			Singleton<SocialManager>.Instance.Login("again");
			Frames(5);
			Assert.Equal(gems + 5, Gems);

			// With an empty friends list, sign-in fails with a Connection error and the screen
			// stays, so done remains 1.
			WriteJson("viber.json", new { friends = new object[0] });
			FacebookLoginController.ShowCheckVersion("map", () => done++);
			Frames(2);
			Click("LoginButton");
			Frames(2);
			Assert.False(result);
			Assert.True(Active("ViberLogin"));
			Assert.Contains("Connection error", Tree());
			Assert.Equal(1, done);
		}
		finally
		{
			SocialManager.OnFacebookLogin -= heard;
		}
	}

	[Fact]
	public void LeaderboardRanksBestScoresHighToLow_PlayerBelowEqual()
	{
		Func<string, int, int, object> score = (id, level, points) => new { user_id = id, level = level, score = points };
		// Only each friend's best level-1 score is kept, so Omer's 1600 beats his 900; the
		// stranger is not a friend and the level-2 score belongs to another board.
		WriteJson("server.json", new { scores = new[] { score("Vb01dana+Q==", 1, 1500), score("Vb04yoni+C==", 1, 1000), score("Vb02omer+A==", 1, 900),
			score("Vb02omer+A==", 1, 1600), score("Vb03maya+B==", 1, 1500), score("Vb99stranger", 1, 5000), score("Vb02omer+A==", 2, 9999) } });
		SignIn();
		Board(1);
		// Maya and Dana tie at 1500; Dana, the player, ranks below Maya.
		InOrder("\"Omer\"", "\"1600\"", "RankText \"1\"", "\"Maya\"", "\"1500\"", "RankText \"2\"", "\"Dana\"", "\"1500\"", "RankText \"3\"",
			"\"Yoni\"", "\"1000\"", "RankText \"4\"", "UserHighScoreObject");
		Assert.DoesNotContain("5000", Tree());
		Assert.DoesNotContain("9999", Tree());
		// Four ranked rows but three hearts: the player's own row has none.
		Assert.Equal(3, Hearts());
	}

	[Fact]
	public void HeartSendsOrAsksPerSetting()
	{
		SignIn();
		Board(1);
		// By default the first heart sends a life to Omer, and the count then drops to 1.
		Click("SendLifeButton", 0);
		Frames(2);
		JToken request = LastRequest();
		Assert.Equal("Vb02omer+A==", (string)request["recipient"]);
		Assert.Equal("send", (string)request["type"]);
		Assert.Equal("Live", (string)request["object"]);
		Assert.Equal("Dana sent you a life!", (string)request["message"]);
		Assert.Equal(1, Hearts());

		// ASK makes hearts ask for a life instead; the reloaded board shows 2 hearts.
		Setting("leaderboard_heart_behaviour", "ASK");
		Board(1);
		Assert.Equal(2, Hearts());
		Click("SendLifeButton", 0);
		Frames(2);
		request = LastRequest();
		Assert.Equal("Vb02omer+A==", (string)request["recipient"]);
		Assert.Equal("askfor", (string)request["type"]);
		Assert.Equal("I ran out of lives and I need your help!", (string)request["message"]);
		Assert.Equal(1, Hearts());

		// Offline, the click sends nothing: the heart stays and server.json keeps its 5 requests.
		Driver.SetNetwork(false);
		Click("SendLifeButton", 0);
		Frames(2);
		Assert.Equal(1, Hearts());
		Assert.Equal(5, ReadJson("server.json")["requests"].Count());
	}

	[Fact]
	public void LeaderboardInviteRoutesByBehaviour()
	{
		Driver.SetAndroidAnswer("canOpenURL", true);
		Driver.SetAndroidAnswer("canSendFacebookMessage", true);
		Board(3);
		// Each behaviour value routes the leaderboard invite to its own channel, read again on
		// every click; email repeats at the end to show the switch back.
		foreach (string[] route in new[] { new[] { "email", "OpenURL mailto:" }, new[] { "whatsapp", "OpenURL whatsapp:" },
			new[] { "sms", "Android inviteBySms" }, new[] { "facebook", "Android sendFacebookMessage" }, new[] { "email", "OpenURL mailto:" } })
		{
			Logs.Clear();
			Setting("invite_leaderboard_behavior", route[0]);
			Click("InviteFriendsButton");
			Assert.True(Logged(route[1]), route[0]);
		}
		// An unknown value falls back to the invite list.
		Setting("invite_leaderboard_behavior", "anything");
		Click("InviteFriendsButton");
		InOrder("FacebookRequests", "\"Invite your friends\"");
	}
}
