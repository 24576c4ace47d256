/*
 * Drives game-side popups and map pieces through the shared GameTest fixture. Each test spawns
 * components with Driver.Spawn, advances frames or seconds and clicks named objects. It then
 * checks component state, saved values, tracked analytics events and log lines. Several tests
 * press a button twice, or press Back during an animation, to show that a purchase or a close
 * happens once. The helpers read saved gems apart from the live count, and count analytics events,
 * so both kinds of check can be made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Popup = BoostersPopupController.BoosterPopupType;

/// <summary>
/// The game side: time bomb, boomerang, boosters, red-pegs tutorial, free gems, Play Games,
/// map avatars and the map inbox button.
/// </summary>
public class GameTests : GameTest
{
	/// <summary>
	/// Returns the first live object of type T, for reading the fields of a popup the test opened
	/// but did not spawn itself.
	/// </summary>
	static T Find<T>()
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	/// <summary>
	/// Reads the gem count from saved user data, not from the live UserData instance, so a purchase
	/// test can assert that both agree.
	/// </summary>
	static int SavedGems
	{
		get { return UserData.GetValueInt("Gems", 0); }
	}

	/// <summary>
	/// Seeds the player's gems before a popup opens, since the popups choose between charging and
	/// opening the store from this value.
	/// </summary>
	static void SetGems(int gems)
	{
		UserData.SetValue("Gems", gems, true);
	}

	/// <summary>
	/// Counts how often one analytics event was recorded; a count of 1 after two clicks shows that
	/// the action ran once.
	/// </summary>
	static int Tracked(string name)
	{
		return Singleton<AnalyticsManager>.Instance.Events.Count(e => e == name);
	}

	bool Logged(string line)
	{
		return Logs.Any(l => l.Contains(line));
	}

	/// <summary>
	/// Lines that start with "Error: " fail the test here as well as exceptions.
	/// </summary>
	void NoExceptions()
	{
		Assert.DoesNotContain(Logs, l => l.StartsWith("Exception: ") || l.StartsWith("Error: "));
	}

	/// <summary>
	/// The prompt is shown by a coroutine, so it is started on the GameManager and given three
	/// frames to appear; falling=true picks the falling-bomb banner.
	/// </summary>
	void ShowBomb(bool falling)
	{
		Singleton<GameManager>.Instance.StartCoroutine(BombAboutToExplodeController.Show(falling));
		Frames(3);
	}

	[Fact]
	public void BombBuysExtraTurnsOnceWithEnoughGems()
	{
		// 20 gems against the 15-gem price: one purchase leaves 5, which is checked in both saved
		// and live data.
		SetGems(20);
		TimeBomb bomb = Driver.Spawn<TimeBomb>();
		FallingTimeBomb falling = Driver.Spawn<FallingTimeBomb>();
		ShowBomb(false);
		Assert.True(Logged("Game paused"));
		// Two BuyExtra clicks and a GiveUp in a row must still charge once and apply a single
		// purchase of 5 turns.
		Click("BuyExtra");
		Click("BuyExtra");
		Click("GiveUp");
		// Back gives up no more than the button does mid-transfer.
		Back();
		// No Exit trigger in the log shows that neither GiveUp nor Back started the closing
		// animation while the purchase was running.
		Assert.False(Logged("trigger Exit"));
		Seconds(2);
		// The TimeBomb's count and its text agree at 10; the FallingTimeBomb reads 5, as it does
		// in the test where nothing is bought.
		Assert.Equal(10, bomb.TurnsLeft);
		Assert.Equal("10", bomb.TurnsText.text);
		Assert.Equal(5, falling.Turns);
		Assert.Equal(5, SavedGems);
		Assert.Equal(5, Singleton<UserData>.Instance.Gems);
		Assert.Equal(1, Tracked("virtual_purchase"));
		Assert.True(Logged("product=more_timebomb_turns currency=gems price=15 amount=5 source=bomb_about_to_explode"));
		Assert.False(Active("BombAboutToExplode"));
		// The last "Game ..." line shows whether the game ended paused or resumed, since opening
		// the prompt logged "Game paused".
		Assert.Equal("Game resumed", Logs.Last(l => l.StartsWith("Game ")));
		Assert.Equal("", UIManager.TopScreen);
		NoExceptions();
	}

	[Fact]
	public void BombWithTooFewGemsOpensStoreThenGiveUpOrBackCloses()
	{
		// 10 gems is below the 15-gem price, so BuyExtra opens the gem store instead of charging.
		SetGems(10);
		// Puts a screen below the prompt, so the test can show that TopScreen returns to it once
		// the prompt closes.
		UIManager.PushScreen("LevelScreen");
		FallingTimeBomb falling = Driver.Spawn<FallingTimeBomb>();
		ShowBomb(true);
		Assert.True(Active("FallingBombBannerGraphic"));
		Assert.False(Active("BombBannerGraphic"));
		Click("BuyExtra");
		Assert.True(Active("InAppsGems"));
		Assert.True(Logged("Analytics in_app_screen source=bomb_about_to_explode"));
		Click("CloseButton");
		Click("GiveUp");
		// GiveUp starts the exit animation; the prompt stays in the scene until that animation
		// ends.
		Assert.True(Logged("Animator BombAboutToExplode trigger Exit"));
		Assert.True(Active("BombAboutToExplode"));
		// Give Up stays live during the exit animation; a second one pops no other screen.
		Click("GiveUp");
		// 1.2 seconds covers the exit animation, after which the prompt is gone.
		Seconds(1.2f);
		Assert.False(Active("BombAboutToExplode"));
		Assert.Equal("Game resumed", Logs.Last(l => l.StartsWith("Game ")));
		// Giving up spends nothing: the falling bomb keeps 5 turns and the saved gems stay at 10.
		Assert.Equal(5, falling.Turns);
		Assert.Equal(10, SavedGems);
		// The closed prompt is no longer the top screen, so a later screen sees the one below.
		Assert.Equal("LevelScreen", UIManager.TopScreen);

		// One back closes only the popup opened last: the store, then the prompt.
		ShowBomb(false);
		Click("BuyExtra");
		// Back here closes only the store opened over the prompt, leaving the prompt as TopScreen.
		Back();
		Seconds(1.2f);
		Assert.False(Active("InAppsGems"));
		Assert.Equal("BombAboutToExplode", UIManager.TopScreen);
		// A second Back then closes the prompt itself.
		Back();
		Seconds(1.2f);
		Assert.False(Active("BombAboutToExplode"));
		Assert.Equal("LevelScreen", UIManager.TopScreen);
		NoExceptions();
	}

	[Fact]
	public void BoomerangSpinStaysBetweenMinAndMax()
	{
		// With limits 100 and 300, each frame holds the body's spin to that magnitude range and
		// keeps its sign.
		BoomerangMinSpeed boomerang = Driver.Spawn<BoomerangMinSpeed>(null, b => { b.MinAnguarSpeed = 100; b.MaxAngularSpeed = 300; });
		Frames(1);
		Rigidbody2D body = boomerang.GetComponent<Rigidbody2D>();
		// 1000 is above the maximum and is clamped to 300.
		body.angularVelocity = 1000;
		Frames(1);
		Assert.Equal(300, body.angularVelocity);
		// -50 is below the minimum in magnitude and becomes -100, keeping its direction.
		body.angularVelocity = -50;
		Frames(1);
		Assert.Equal(-100, body.angularVelocity);
		// -200 lies inside the range and is left unchanged.
		body.angularVelocity = -200;
		Frames(1);
		Assert.Equal(-200, body.angularVelocity);
		// Zero has no sign to keep and is raised to +100.
		body.angularVelocity = 0;
		Frames(1);
		Assert.Equal(100, body.angularVelocity);
	}

	[Fact]
	public void BoosterUnlockPopupRunsCallbackOnContinueOrBack()
	{
		int calls = 0;
		// true shows the unlock variant with UnlockTitle; the false in the second call shows
		// InfoTitle instead.
		BoosterUnlockController.ShowPopUp("GhostBooster", true, () => calls++);
		Frames(2);
		Assert.True(Active("UnlockTitle"));
		Assert.False(Active("InfoTitle"));
		Assert.Equal("Your next ball passes through the pegs!", Find<BoosterUnlockController>().UnlockMessage.text);
		Assert.Equal("Boosters/GhostBooster", Find<BoosterUnlockController>().Icon.sprite.name);
		// ContinueButton runs the callback once and closes the popup.
		Click("ContinueButton");
		Assert.Equal(1, calls);
		Assert.False(Active("BoosterUnlock"));

		BoosterUnlockController.ShowPopUp("LaserBooster", false, () => calls++);
		Frames(2);
		Assert.True(Active("InfoTitle"));
		Assert.False(Active("UnlockTitle"));
		// Back closes the popup the same way and runs the callback, bringing calls to 2, with no
		// screen left on top.
		Back();
		Assert.Equal(2, calls);
		Assert.False(Active("BoosterUnlock"));
		Assert.Equal("", UIManager.TopScreen);
	}

	[Fact]
	public void BoosterBoughtInGameIsCountedChargedOnceAndActivated()
	{
		// 20 gems at a price of 15: one purchase of 3 boosters leaves 5 gems.
		SetGems(20);
		// An in-game button for the same booster, whose CountText must follow the stored count.
		BoosterInGameButton button = Driver.Spawn<BoosterInGameButton>(null, b => b.BoosterName = "GhostBooster");
		int closed = 0;
		BoostersPopupController.ShowPop("GhostBooster", Popup.InGamePopup, () => closed++);
		Frames(2);
		BoostersPopupController popup = Find<BoostersPopupController>();
		Assert.Equal("Ghost Ball", popup.BoosterTitle.text);
		Assert.Equal("15", popup.GemsAmount.text);
		Assert.Equal("3", popup.BoosterAmount.text);
		// The second BuyButton click must not charge again; one virtual_purchase is tracked.
		Click("BuyButton");
		Click("BuyButton");
		Seconds(2);
		// After buying 3, the stored count and the button both read 2 and the log shows the
		// booster activated; the tip test below, with no activation, keeps all 3.
		Assert.Equal(2, UserData.GetValueInt("GhostBooster", 0));
		Assert.Equal("2", button.CountText.text);
		Assert.True(Logged("Booster activated GhostBooster"));
		Assert.Equal(5, SavedGems);
		Assert.Equal(5, Singleton<UserData>.Instance.Gems);
		Assert.Equal(1, Tracked("virtual_purchase"));
		Assert.True(Logged("product=ghostbooster currency=gems price=15 amount=3 source=boosters_ingame_popup"));
		Assert.False(Active("BoostersPopup"));
		Assert.Equal(1, closed);
		NoExceptions();
	}

	[Fact]
	public void BoosterTipWithTooFewGemsOpensStoreAndStaysOpenToBuyLater()
	{
		// 5 gems cannot pay 15, so the tip's BuyButton opens the store and saves no change.
		SetGems(5);
		BoosterPreGameButton pre = Driver.Spawn<BoosterPreGameButton>(null, b => b.BoosterName = "BigBallBooster");
		BoostersPopupController.ShowPop("BigBallBooster", Popup.Tip);
		Frames(2);
		Assert.True(Active("BoostersTip"));
		Assert.Equal("", Find<BoostersPopupController>().BoosterTitle.text);
		Click("BuyButton");
		Assert.True(Active("InAppsGems"));
		Assert.True(Logged("Analytics in_app_screen source=boosters_tip"));
		Assert.Equal(5, SavedGems);
		// Closing the store returns to the tip, which stays open so the purchase can be retried.
		Click("CloseButton");
		Assert.True(Active("BoostersTip"));

		// With 20 gems the same button now buys: 3 boosters, 5 gems left, and no activation from a
		// tip.
		SetGems(20);
		Click("BuyButton");
		Seconds(2);
		Assert.Equal("3", pre.CountText.text);
		Assert.Equal(3, UserData.GetValueInt("BigBallBooster", 0));
		Assert.False(Logged("Booster activated"));
		Assert.True(Logged("source=boosters_tip"));
		Assert.Equal(5, SavedGems);
		Assert.False(Active("BoostersTip"));
		NoExceptions();
	}

	[Fact]
	public void RedPegsTutorialPausesForGotItAndCompletes()
	{
		// The level is set before the spawn because, as the next test shows, the current level
		// decides whether the tutorial appears.
		Singleton<GameManager>.Instance.CurrentLevel = 1;
		ClearRedPegsController tutorial = Driver.Spawn<ClearRedPegsController>(null, c => c.ClickToDispose = true);
		Frames(1);
		Animator animator = tutorial.GetComponent<Animator>();
		// Disabling the animator lets the test see StartLevel turn it back on.
		animator.enabled = false;
		Assert.True(ClearRedPegsController.IsShowing);
		Singleton<GameManager>.Instance.StartLevel(1);
		Assert.True(animator.enabled);
		Assert.True(Logged("PlayFx EnterSound"));
		// TryPause, sent as a message, stops the animator; CanvasGotItBtn restarts it and tracks
		// canvas_tut_got_it.
		tutorial.gameObject.SendMessage("TryPause");
		Assert.False(animator.enabled);
		Click("CanvasGotItBtn");
		Assert.True(animator.enabled);
		Assert.Equal(1, Tracked("canvas_tut_got_it"));
		int completed = 0;
		tutorial.Completed += () => completed++;
		// OnComplete raises Completed once, removes the controller and clears IsShowing.
		tutorial.gameObject.SendMessage("OnComplete");
		Frames(1);
		Assert.Equal(1, completed);
		Assert.False(Active("ClearRedPegsController"));
		Assert.False(ClearRedPegsController.IsShowing);
	}

	[Fact]
	public void RedPegsTutorialOnlyOnTutorialLevels()
	{
		// Of levels 0, 16 and 15 only 15 shows the tutorial, its flag and its red peg; the others
		// leave nothing behind.
		foreach (int level in new int[] { 0, 16, 15 })
		{
			Singleton<GameManager>.Instance.CurrentLevel = level;
			Driver.Spawn<ClearRedPegsController>(null, c => c.ClickToDispose = true);
			Frames(1);
			Assert.Equal(level == 15, Active("ClearRedPegsController"));
			Assert.Equal(level == 15, ClearRedPegsController.IsShowing);
			Assert.Equal(level == 15, Active("RedSquarePeg"));
		}
	}

	[Fact]
	public void FreeGemsButtonOpensOfferWallOrDialogPerSettings()
	{
		// The map button is enabled by setting and set to open the offer wall; the store button
		// has no such setting and stays hidden.
		Setting("offerwall_button_map", "1");
		Setting("free_gems_mode_map", "OfferWall");
		Driver.Spawn<FreeGemsController>(null, c => c.ButtonPlacement = FreeGemsController.Placement.Map);
		FreeGemsController store = Driver.Spawn<FreeGemsController>("Store", c => { c.ButtonPlacement = FreeGemsController.Placement.Store; c.Source = "store"; });
		Frames(1);
		Assert.False(store.FreeGemsButton.gameObject.activeSelf);
		Click("FreeGemsButton");
		Assert.True(Logged("Offer wall opened from map"));
		Assert.False(Active("FreeGemsDialog"));
		// The mode is read again on each click, so switching it to Dialog makes the next click
		// open FreeGemsDialog.
		Setting("free_gems_mode_map", "Dialog");
		Click("FreeGemsButton");
		Assert.True(Active("FreeGemsDialog"));
		NoExceptions();
	}

	[Fact]
	public void FreeGemsDialogVideoRewardsGemsAndOfferOpensWall()
	{
		int done = 0;
		FreeGemsDialogController.Show("map", () => done++);
		Frames(2);
		// The offer button opens the wall under the source passed to Show.
		Click("SeeOfferButton");
		Assert.True(Logged("Offer wall opened from map"));
		// Two clicks start one video: 3 gems are given, each event is tracked once, and the dialog
		// closes and runs its callback.
		Click("WatchVideoButton");
		Click("WatchVideoButton");
		Seconds(1.5f);
		Assert.Equal(3, SavedGems);
		Assert.Contains("\"You received 3 Gems\"", Tree());
		Assert.Equal(1, Tracked("open_video_for_gems"));
		Assert.Equal(1, Tracked("video_received_gems"));
		Assert.False(Active("FreeGemsDialog"));
		Assert.Equal(1, done);
		NoExceptions();
	}

	[Fact]
	public void FreeGemsDialogWithoutVideoGivesNothingAndStaysOpenUntilClosed()
	{
		int done = 0;
		// With the network down while the dialog opens, the stub ads load no video, so the later
		// click ends with nothing to show.
		Driver.SetNetwork(false);
		FreeGemsDialogController.Show("map", () => done++);
		Frames(2);
		Driver.SetNetwork(true);
		Click("WatchVideoButton");
		Frames(2);
		Assert.True(Logged("Ads no video to show"));
		Assert.Equal(0, SavedGems);
		Assert.Equal(0, Tracked("video_received_gems"));
		Assert.True(Active("FreeGemsDialog"));
		// The button is armed again for another try.
		Click("WatchVideoButton");
		Frames(2);
		// Each try is tracked as open_video_for_gems, giving 2.
		Assert.Equal(2, Tracked("open_video_for_gems"));
		Click("CloseButton");
		Assert.False(Active("FreeGemsDialog"));
		Assert.Equal(1, done);
	}

	[Fact]
	public void PlayGamesDialogConnectsFirstThenShowsEachScreen()
	{
		// The social bar's GooglePlayServices object opens the dialog.
		Driver.Spawn<SocialBarController>();
		Frames(1);
		Click("GooglePlayServices");
		Assert.True(Active("GooglePlayDialog"));
		// The first screen button only connects: the achievements screen is not shown yet, and the
		// in-progress flag is set.
		Click("AchievementsButton");
		Frames(1);
		Assert.True(Logged("GooglePlay connected"));
		Assert.False(Logged("GooglePlay achievements"));
		Assert.True(GooglePlayDialogController.IsGooglePlayInProgress);
		// The flag survives the app pausing and clears when it resumes.
		Driver.SetPaused(true);
		Assert.True(GooglePlayDialogController.IsGooglePlayInProgress);
		Driver.SetPaused(false);
		Assert.False(GooglePlayDialogController.IsGooglePlayInProgress);
		// Once connected, each button opens its own screen directly.
		Click("AchievementsButton");
		Click("LeaderboardButton");
		Click("QuestsButton");
		Assert.True(Logged("GooglePlay achievements"));
		Assert.True(Logged("GooglePlay leaderboard leaderboard_total_score_leaderboard"));
		Assert.True(Logged("GooglePlay quests"));
		// The product is 1 only when each of the three events was tracked exactly once.
		Assert.Equal(1, Tracked("open_achievements") * Tracked("open_leaderboards") * Tracked("open_quests"));
		Click("CloseButton");
		Assert.False(Active("GooglePlayDialog"));
		Assert.False(GooglePlayDialogController.IsGooglePlayInProgress);
		NoExceptions();
	}

	/// <summary>
	/// Signs in, sets the current level and spawns one MapLevel per number, then runs three frames
	/// so the avatars are placed.
	/// </summary>
	MapLevel[] MapLevels(int current, params int[] levels)
	{
		SignIn();
		Singleton<GameManager>.Instance.CurrentLevel = current;
		MapLevel[] map = levels.Select(l => Driver.Spawn<MapLevel>(null, m => m.Level = l)).ToArray();
		Frames(3);
		return map;
	}

	/// <summary>
	/// Sprite names of a level's friend avatars, in their order under that level.
	/// </summary>
	static List<string> Avatars(MapLevel level)
	{
		return level.Friends.FriendProfiles.Select(p => p.GetComponent<MapProfile>().ProfileImage.sprite.name).ToList();
	}

	[Fact]
	public void MapShowsAvatarsFansFriendsAndMovesPlayer()
	{
		// Current level 1: the player's picture is on level 1, nobody is on level 2, and three
		// friends are on level 3.
		MapLevel[] map = MapLevels(1, 1, 2, 3);
		Assert.Equal(new[] { "Vb01dana+Q==" }, Avatars(map[0]));
		Assert.Empty(Avatars(map[1]));
		Assert.Equal(new[] { "Vb02omer+A==", "Vb03maya+B==", "Vb04yoni+C==" }, Avatars(map[2]));
		Transform third = map[2].Friends.FriendProfiles[2].transform;
		// The third avatar starts at x 0.2; a click on level 3's group fans it out to (0.6, 1.22),
		// and a second click brings it back to (0.2, 0.12).
		Assert.Equal(0.2f, third.localPosition.x, 3);
		Click("Friends", 2);
		Seconds(1);
		Assert.Equal(0.6f, third.localPosition.x, 3);
		Assert.Equal(1.22f, third.localPosition.y, 3);
		Click("Friends", 2);
		Seconds(1);
		Assert.Equal(0.2f, third.localPosition.x, 3);
		Assert.Equal(0.12f, third.localPosition.y, 3);

		// Moving the player from level 1 to level 2 moves the avatar and plays the unlock trigger,
		// and MoveAnimInProgress is clear afterwards.
		map[0].MoveProfileToLevel(2);
		Seconds(1.5f);
		Assert.Empty(Avatars(map[0]));
		Assert.Equal(new[] { "Vb01dana+Q==" }, Avatars(map[1]));
		Assert.True(Logged("Animator MapLevel trigger UnlockLevel"));
		Assert.False(MapFriendsController.MoveAnimInProgress);
		NoExceptions();
	}

	[Fact]
	public void MovedAvatarMovesAgainAndStaysOnTheLastLevel()
	{
		// max_level 3 makes level 3 the last level.
		Setting("max_level", "3");
		MapLevel[] map = MapLevels(1, 1, 2, 3);
		// After moves from 1 to 2 and from 2 to 3, the player's avatar lands on level 3, first
		// among the friends there.
		map[0].MoveProfileToLevel(2);
		Seconds(1.5f);
		map[1].MoveProfileToLevel(3);
		Seconds(1.5f);
		Assert.Empty(Avatars(map[1]));
		Assert.Equal(new[] { "Vb01dana+Q==", "Vb02omer+A==", "Vb03maya+B==", "Vb04yoni+C==" }, Avatars(map[2]));
		// Past the last level the unlock plays on it and the avatar stays there.
		map[2].MoveProfileToLevel(4);
		// Moving past the last level leaves the avatar list unchanged and MyProfile still set.
		Frames(2);
		Assert.Equal(new[] { "Vb01dana+Q==", "Vb02omer+A==", "Vb03maya+B==", "Vb04yoni+C==" }, Avatars(map[2]));
		Assert.NotNull(map[2].Friends.MyProfile);
		NoExceptions();
	}

	static MapInboxController SpawnInbox()
	{
		// The gem hint starts hidden, as the map holds it.
		return Driver.Spawn<MapInboxController>(null, c => c.GemCount.SetActive(false));
	}

	[Fact]
	public void MapInboxSignsInThenOpensInboxWithBadge()
	{
		// Signed out, the inbox shows LoginSprite and the gem hint.
		MapInboxController inbox = SpawnInbox();
		Frames(1);
		Assert.True(Active("LoginSprite"));
		Assert.False(Active("baseSprite"));
		Assert.True(Active("GemCount"));
		// The levels are spawned after the inbox, with current level 2, so only the sign-in can
		// fill them.
		MapLevel[] map = new[] { 2, 3 }.Select(l => Driver.Spawn<MapLevel>(null, m => m.Level = l)).ToArray();
		Singleton<GameManager>.Instance.CurrentLevel = 2;
		Click("MapInboxController");
		Frames(5);
		Assert.True(SocialManager.IsLoggedIn);
		// Signing in from the map refills its levels with the friends and the player's picture.
		Assert.Equal(new[] { "Vb01dana+Q==" }, Avatars(map[0]));
		Assert.Equal(new[] { "Vb02omer+A==", "Vb03maya+B==", "Vb04yoni+C==" }, Avatars(map[1]));
		// After sign-in the gem hint hides, the sprites swap and the badge shows 3.
		Assert.False(Active("GemCount"));
		Assert.False(Active("LoginSprite"));
		Assert.True(Active("baseSprite"));
		Assert.True(Active("NotifNumber"));
		Assert.Equal("3", inbox.GetComponentInChildren<tk2dTextMesh>().text);
		// The second click opens the inbox, and both clicks are tracked.
		Click("MapInboxController");
		Frames(2);
		Assert.True(Active("FacebookRequests"));
		Assert.Equal(2, Tracked("map_inbox_clicked"));
		NoExceptions();
	}

	[Fact]
	public void MapInboxLoginFailureAndRewardedUserHints()
	{
		// A player already rewarded for signing in never sees the gem hint.
		UserData.SetValue("ReceivedGemsForLoggingIn", true, true);
		// With an empty friends list, the sign-in below fails with a Connection error.
		WriteJson("viber.json", new { friends = new object[0] });
		SpawnInbox();
		Frames(1);
		Assert.False(Active("GemCount"));
		// While offline the click shows no notification; once online, the failed sign-in keeps
		// LoginSprite and shows the error.
		Driver.SetNetwork(false);
		Click("MapInboxController");
		Frames(3);
		Assert.False(Active("CanvasNativeNotification(Clone)"));
		Driver.SetNetwork(true);
		Click("MapInboxController");
		Frames(3);
		Assert.False(SocialManager.IsLoggedIn);
		Assert.True(Active("LoginSprite"));
		Assert.True(Active("CanvasNativeNotification(Clone)"));
		Assert.Contains("Connection error", Tree());
	}
}
