using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class CoreTests : GameTest
{
	const string Bundle = "bundle_boosters_pack";

	static object Rule(string trigger, string action, object parameters = null)
	{
		return new { trigger, action, @params = parameters ?? new { } };
	}

	void Rules(params object[] rules)
	{
		Setting("rules", JsonConvert.SerializeObject(rules));
	}

	void OpenStore()
	{
		Singleton<UIManager>.Instance.ShowScreenInAppGems("map");
		Frames(2);
	}

	/// <summary>
	/// Closes the gem store, which runs the "store_closed" rules.
	/// </summary>
	void CloseStore()
	{
		Click("CloseButton", 0);
		Frames(2);
	}

	int Gems
	{
		get { return Singleton<UserData>.Instance.Gems; }
	}

	static int Boosters(string name)
	{
		return Singleton<BoostersManager>.Instance.GetBoosterCount(name);
	}

	static bool Ticked(int i)
	{
		return GameObject.Find("RadioButtons" + i).GetComponent<RadioInApp>().IsChecked;
	}

	void NoExceptions()
	{
		Assert.DoesNotContain(Logs, l => l.StartsWith("Exception: "));
	}

	// Products from store.json, the default one ticked, pick one, unpaid buy fails, close.
	[Fact]
	public void GemStoreBuysThePickedProductAndFailsUnpaid()
	{
		OpenStore();
		string tree = Tree();
		Assert.Contains("PriceTextMesh \"$0.99\"", tree);
		Assert.Contains("PriceTextMesh \"$4.99\"", tree);
		Assert.Contains("PriceTextMesh \"$19.99\"", tree);
		Assert.True(Ticked(1));
		Assert.Equal("InAppsGems", UIManager.TopScreen);
		Assert.Contains("in_app_screen", Singleton<AnalyticsManager>.Instance.Events);

		Click("RadioButtons0");
		Assert.True(Ticked(0));
		Assert.False(Ticked(1));
		Click("BuyButton");
		Frames(2);
		Assert.Contains("Billing purchase gems_pack_small from map", Logs);
		Assert.Contains("TitleText \"Purchase failed\"", Tree());
		Assert.False(Active("Loading"));

		Click("CloseButton");
		CloseStore();
		Assert.False(Active("InAppsGems"));
		Assert.Equal(string.Empty, UIManager.TopScreen);
		NoExceptions();
	}

	// A bundle rule on store_closed shows the product's rewards and price; unpaid buy fails.
	[Fact]
	public void BundleOfferShowsTheProductAndFailsUnpaid()
	{
		Rules(Rule("store_closed", "bundle", new { productCode = Bundle, screenTitle = "Special", discountString = "50% off" }));
		OpenStore();
		Assert.False(Active("BuyBoostersGemsPack"));
		CloseStore();
		string tree = Tree();
		Assert.Contains("TitleTextMeshes0 \"Special\"", tree);
		Assert.Contains("DiscountTextMeshes0 \"50% off\"", tree);
		Assert.Contains("AmountTextMeshes0 \"3\"", tree);
		Assert.Contains("AmountTextMeshes1 \"2\"", tree);
		Assert.Contains("AmountTextMeshes2 \"40\"", tree);
		Assert.Contains("[Boosters/GhostBooster]", tree);
		Assert.Contains("[Boosters/LaserBooster]", tree);
		Assert.Contains("PriceTextMesh \"$2.99\"", tree);

		Click("BuyButton");
		Frames(2);
		Assert.Contains("Billing purchase " + Bundle + " from bundle_store_closed", Logs);
		Assert.Contains("TitleText \"Purchase failed\"", Tree());
		Assert.Equal(0, Boosters("GhostBooster"));
		Click("CloseButton");
		Click("CloseButton");
		Assert.False(Active("BuyBoostersGemsPack"));
		Assert.Equal(string.Empty, UIManager.TopScreen);
		NoExceptions();
	}

	// Two dialogs at once are shown one after the other; the last returns to the screen below.
	[Fact]
	public void QueuedDialogsFollowEachOtherBackToTheScreenBelow()
	{
		OpenStore();
		List<bool> results = new List<bool>();
		NativeNotification.ShowWithResult("First", "one", "No", "Yes", r => results.Add(r));
		NativeNotification.Show("Second", "two");
		Frames(2);
		Assert.Single(Tree().Split('\n'), l => l.Contains("CanvasNativeNotification"));
		Assert.Contains("TitleText \"First\"", Tree());

		Click("ConfirmButton");
		Frames(1);
		Assert.Equal(new[] { true }, results);
		Assert.Contains("TitleText \"Second\"", Tree());
		Assert.DoesNotContain("TitleText \"First\"", Tree());

		Click("CloseButton");
		Frames(1);
		Assert.False(Active("CanvasNativeNotification(Clone)"));
		Assert.True(Active("InAppsGems"));
		Assert.Equal("InAppsGems", UIManager.TopScreen);
		NoExceptions();
	}

	// A login_request rule offers the sign-in gems; LoginButton signs in and gives them.
	[Fact]
	public void LoginRequestRuleSignsInAndGivesTheGems()
	{
		Rules(Rule("store_closed", "login_request"));
		OpenStore();
		CloseStore();
		Assert.Contains("RewardTextMesh \"Get 5 free gems\"", Tree());
		Assert.Equal("LoginRequest", UIManager.TopScreen);
		Assert.Contains("login_request_screen", Singleton<AnalyticsManager>.Instance.Events);
		int gems = Gems;

		Click("LoginButton");
		Frames(5);
		Assert.True(SocialManager.IsLoggedIn);
		Assert.Equal(gems + 5, Gems);
		Assert.False(Active("LoginRequest"));
		Assert.Equal(string.Empty, UIManager.TopScreen);
		NoExceptions();
	}

	// A paid bundle closes once the success message is dismissed.
	[Fact]
	public void PaidBundleClosesAfterTheMessage()
	{
		Rules(Rule("store_closed", "bundle", new { productCode = Bundle }));
		QuavilixBillingManager.TestPaid = true;
		OpenStore();
		CloseStore();

		Click("BuyButton");
		Frames(2);
		Assert.True(Active("BuyBoostersGemsPack"));

		Click("AndroidPopUp");
		Frames(1);
		Assert.False(Active("BuyBoostersGemsPack"));
		Assert.Equal(string.Empty, UIManager.TopScreen);
		NoExceptions();
	}

	// A paid store purchase runs the purchase_success rules only after the success message closes;
	// the rule's own product code wins over the bought one.
	[Fact]
	public void PaidStorePurchaseRunsSuccessRulesAfterTheMessage()
	{
		Rules(Rule("purchase_success", "bundle", new { productCode = Bundle }));
		QuavilixBillingManager.TestPaid = true;
		OpenStore();
		Click("BuyButton");
		Frames(2);
		Assert.Contains("Billing gems_pack_medium paid", Logs);
		Assert.True(Active("AndroidPopUp"));
		Assert.False(Active("BuyBoostersGemsPack"));
		Assert.False(Active("Loading"));

		Click("AndroidPopUp");
		Frames(2);
		Assert.True(Active("BuyBoostersGemsPack"));
		Assert.Contains("PriceTextMesh \"$2.99\"", Tree());
		NoExceptions();
	}

	// Rules run only for their trigger; a bundle whose product is not in store.json never opens and
	// lets the flow go on to the next rule.
	[Fact]
	public void RulesRunForTheirTriggerAndSkipAnUnknownBundle()
	{
		Rules(Rule("offers_closed", "bundle", new { productCode = Bundle }),
			Rule("store_closed", "bundle", new { productCode = "no_such_pack" }),
			Rule("store_closed", "login_request"));
		OpenStore();
		CloseStore();
		Assert.False(Active("BuyBoostersGemsPack"));
		Assert.Contains(Logs, l => l.StartsWith("Error: ") && l.Contains("no_such_pack"));
		Assert.True(Active("LoginRequest"));
		Back();
		Assert.False(Active("LoginRequest"));
		Assert.Equal(string.Empty, UIManager.TopScreen);
	}

	// A gift accepted offline: the player is told, and the life comes once the network is back.
	[Fact]
	public void OfflineAcceptWaitsForTheNetwork()
	{
		SignIn();
		SocialRequest gift = Singleton<SocialRequestsManager>.Instance.Requests.First(r => r.ActionType == "send");
		int lives = Singleton<UserData>.Instance.Lives;
		bool? result = null;
		Driver.SetNetwork(false);
		SocialRequest.AcceptRequests("test", new[] { gift }, r => result = r);
		Frames(3);
		Assert.Null(result);
		Assert.Contains("TitleText \"No connection\"", Tree());
		Driver.SetNetwork(true);
		Frames(5);
		Assert.True(result);
		Assert.Equal(lives + 1, Singleton<UserData>.Instance.Lives);
	}

	// Senders outside the address book are added under their name, Hebrew ones reversed.
	[Fact]
	public void HebrewSenderNamesAreReversedLatinKept()
	{
		var requests = new[] { new { id = "Vb90", name = "דנה" }, new { id = "Vb91", name = "Ann Lee" } }
			.Select((s, i) => new { msg_id = (10 + i).ToString(), recipient = "Vb01dana+Q==", message = "hi", sender_id = s.id,
				sender_name = s.name, active = 1, @object = "Live", type = "send", data = "" });
		WriteJson("server.json", new { last_msg_id = 11, requests, scores = new object[0] });
		SignIn();
		Frames(3);
		Assert.Equal("הנד", FriendsDataHelper.Instance.GetFriend("Vb90").Name);
		Assert.Equal("Ann Lee", FriendsDataHelper.Instance.GetFriend("Vb91").Name);
	}
}
