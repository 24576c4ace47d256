using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using W = InboxPopup.MessageWindowType;

/// <summary>
/// The requests popup in each of its modes, and the pending requests kept by
/// SocialRequestsManager, on the sample address book (players Omer, Maya, Yoni; three non-players).
/// </summary>
public class RequestTests : GameTest
{
	const string Me = "Vb01dana+Q==", Omer = "Vb02omer+A==", Maya = "Vb03maya+B==", Yoni = "Vb04yoni+C==";
	static readonly string[] Players = { Omer, Maya, Yoni }, Others = { "Vb05noa+D==", "Vb06tal+E==", "Vb07roni+F==" };

	static SocialRequestsManager Manager
	{
		get { return Singleton<SocialRequestsManager>.Instance; }
	}

	JObject[] Server(string type = null, string obj = null, string to = null)
	{
		return ReadJson("server.json")["requests"].Cast<JObject>().Where(r => (type == null || (string)r["type"] == type)
			&& (obj == null || (string)r["object"] == obj) && (to == null || (string)r["recipient"] == to)).ToArray();
	}

	void AddRequest(string id, string from, string obj, string type, string data = "")
	{
		JObject store = ReadJson("server.json");
		((JArray)store["requests"]).Add(JObject.FromObject(new { msg_id = id, recipient = Me, message = "m", sender_id = Uri.EscapeDataString(from),
			sender_name = "Zed Who", active = 1, @object = obj, type = type, data = data }));
		WriteJson("server.json", store);
	}

	void Open(W type)
	{
		FacebookRequestsController.ShowPop(type, "test");
		Frames(3);
	}

	void Done()
	{
		Click("DoneButton");
		Frames(10);
	}

	int Rows()
	{
		return Tree().Split('\n').Count(l => l.TrimStart().StartsWith("ItemPrefab"));
	}

	void NoExceptions()
	{
		Assert.DoesNotContain(Logs, l => l.StartsWith("Exception: "));
	}

	void AssertInvited(params string[] ids)
	{
		foreach (string id in ids)
			Assert.Single(Logs, "Viber invite " + id + ": Come play with me!");
	}

	[Fact]
	public void InboxAcceptsTheTickedRequests()
	{
		AddRequest("4", Maya, "Ball", "askfor");
		SignIn();
		Open(W.Inbox);
		Assert.Equal(4, Rows());
		Click("ItemButton", 2);
		Done();
		// Maya's gift gave a life; Omer got a life back and Maya a ball; Yoni's unticked ask stays.
		Assert.Equal(6, Singleton<UserData>.Instance.Lives);
		Assert.Single(Server("send", "Live", Omer));
		Assert.Single(Server("send", "Ball", Maya));
		Assert.Empty(Server("send", "WorldUnlock"));
		Assert.Equal(new[] { "3", "4" }, Server(to: Me).Select(r => (string)r["msg_id"]));
		// The answered ball request stays on the server but no longer shows.
		Assert.Equal(new[] { "4" }, Singleton<UserData>.Instance.GetUnusedSocialBallRequests());
		Assert.Equal(1, Rows());
		Assert.Contains("Yoni asked your help to unlock World 2!", Tree());
		Assert.Equal(1, UserData.GetValueInt("inbox_items", -1));
		NoExceptions();
	}

	[Fact]
	public void SendLivesToPlayersAndInvitesTheOthers()
	{
		SignIn();
		Open(W.SendLives);
		Assert.Equal(6, Rows());
		Done();
		foreach (string id in Players)
		{
			Assert.Single(Server("send", "Live", id));
			// auto_request_life_on_send: the same friends are asked for a life too.
			Assert.Single(Server("askfor", "Live", id));
		}
		Assert.Contains(Logs, l => l.StartsWith("Analytics viber_send_life source=test amount=3"));
		// The follow-up ask finds the others invited already and does not invite them again.
		AssertInvited(Others);
		// Everyone was served within the interval, so the refreshed list is empty.
		Assert.Equal(0, Rows());
		NoExceptions();
	}

	[Fact]
	public void RequestLivesAsksPlayersAndInvitesTheOthers()
	{
		Setting("auto_send_life_on_accept", "false");
		SignIn();
		Open(W.RequestLives);
		Assert.Equal(6, Rows());
		Done();
		foreach (string id in Players)
			Assert.Single(Server("askfor", "Live", id));
		Assert.DoesNotContain(Server("send"), r => (string)r["recipient"] != Me);
		AssertInvited(Others);
		Assert.Equal(0, Rows());
		NoExceptions();
	}

	[Fact]
	public void InviteFriendsFromTheList()
	{
		SignIn();
		Open(W.InviteFriends);
		Assert.Equal(3, Rows());
		Click("ItemButton", 0);
		Done();
		string[] picked = Others.Where(id => Logs.Contains("Viber invite " + id + ": Come play with me!")).ToArray();
		Assert.Equal(2, picked.Length);
		Assert.Equal(3, Server().Length);
		Assert.Contains(Logs, l => l.StartsWith("Analytics viber_invite_friends source=test amount=2"));
		// Only the friend left unticked can still be invited.
		Assert.Equal(1, Rows());
		NoExceptions();
	}

	[Fact]
	public void AskForAWorldUnlockThenAFriendsGiftCounts()
	{
		SignIn();
		Open(W.RequestWorldUnlock);
		Assert.Contains("Ask Omer to help unlock\nWorld 2", Tree());
		Done();
		foreach (string id in Players)
			Assert.Equal("World 2", (string)Server("askfor", "WorldUnlock", id).Single()["data"]);
		AssertInvited(Others);
		Assert.Empty(Manager.GetReceivedWorldUnlocks("World 2"));

		AddRequest("50", Omer, "WorldUnlock", "send", "World 2");
		Manager.FetchPendingRequests();
		Frames(2);
		SocialRequest gift = Manager.GetReceivedWorldUnlocks("World 2").Single();
		Assert.Equal(Omer, gift.Sender.FacebookId);
		Assert.Empty(Manager.GetReceivedWorldUnlocks("World 3"));
		NoExceptions();
	}

	[Fact]
	public void AskPlayersForBalls()
	{
		SignIn();
		Open(W.RequestBalls);
		Assert.Equal(3, Rows());
		Assert.Contains("Ask Maya\nfor free ball", Tree());
		Done();
		foreach (string id in Players)
			Assert.Single(Server("askfor", "Ball", id));
		Assert.Contains("Game end value extra_ball_friend = ask", Logs);
		Assert.DoesNotContain(Logs, l => l.StartsWith("Viber invite"));
		Assert.Equal(0, Rows());
		NoExceptions();
	}

	[Fact]
	public void FetchDeleteAndClearPendingRequests()
	{
		bool killed = false;
		Manager.KillUserDelRequests(() => killed = true);
		Assert.True(killed);
		killed = false;

		SignIn();
		bool fetched = false;
		Manager.FetchPendingRequests(() => fetched = true);
		Frames(2);
		Assert.True(fetched);
		Assert.Equal(new[] { "1", "2", "3" }, Manager.Requests.Select(r => r.Id));
		Assert.Equal(3, UserData.GetValueInt("inbox_items", -1));
		Open(W.Inbox);
		Assert.Equal(3, Rows());

		Manager.DeleteRequest("2");
		Assert.Equal(new[] { "1", "3" }, Manager.Requests.Select(r => r.Id));
		Frames(3);
		Assert.Equal(new[] { "1", "3" }, Server(to: Me).Select(r => (string)r["msg_id"]));
		Assert.Equal(2, Rows());

		Manager.KillUserDelRequests(() => killed = true);
		Frames(5);
		Assert.True(killed);
		Assert.Empty(Server(to: Me));
		Assert.Empty(Manager.Requests);
		Assert.Equal(0, Rows());
		Assert.Equal(0, UserData.GetValueInt("inbox_items", -1));
		NoExceptions();
	}

	[Fact]
	public void FetchedRequestsAreCleanedDecodedAndCounted()
	{
		WriteJson("server.json", new { last_msg_id = 0, requests = new object[0] });
		AddRequest("10", Omer, "Live", "");
		AddRequest("11", Omer, "Gem", "send");
		AddRequest("12", "Vb09zed+Z==", "Live", "askfor");
		AddRequest("13", Maya, "WorldUnlock", "send", "World 2");
		AddRequest("14", Maya, "WorldUnlock", "send", "World 2");
		AddRequest("15", Yoni, "WorldUnlock", "send", "World 2");
		AddRequest("16", Omer, null, "send");
		SignIn();
		Frames(3);
		// No action type: deleted on the server and skipped.
		Assert.DoesNotContain(Server(), r => (string)r["msg_id"] == "10");
		Assert.DoesNotContain(Manager.Requests, r => r.Id == "10");
		// An unknown or missing object is logged and taken as a life.
		Assert.Equal(RequestObject.Live, Manager.Requests.Single(r => r.Id == "11").SentObject);
		Assert.Equal(RequestObject.Live, Manager.Requests.Single(r => r.Id == "16").SentObject);
		Assert.Contains("Error: Request Object ID not found!", Logs);
		// Sender ids are decoded; an unknown sender joins the friends as a player.
		Assert.Same(FriendsDataHelper.Instance.GetFriend(Omer), Manager.Requests.Single(r => r.Id == "11").Sender);
		FacebookUser zed = FriendsDataHelper.Instance.GetFriend("Vb09zed+Z==");
		Assert.False(zed.IsInvitableFriend);
		// World unlock gifts: one per sender, and hidden from the inbox.
		Assert.Equal(new[] { "13", "15" }, Manager.GetReceivedWorldUnlocks("World 2").Select(r => r.Id));
		Assert.Equal(3, Manager.GetReceivedWorldUnlocks("World 2", false).Length);
		Assert.Equal(3, Manager.GetPendingInboxRequetsAmount());
		Assert.Equal(3, UserData.GetValueInt("inbox_items", -1));
		Open(W.Inbox);
		Assert.Equal(3, Rows());
		Assert.Contains("Send a Gift to Zed!", Tree());
		NoExceptions();
	}

	[Fact]
	public void FailedSendsAndDeletesGiveNothing()
	{
		MethodInfo positive = typeof(SocialRequestsManager).GetMethod("IsPositiveAppRequestResult", BindingFlags.NonPublic | BindingFlags.Static);
		Func<string, bool> ok = s => (bool)positive.Invoke(null, new object[] { s });
		Assert.False(ok("{\"errors\":1}"));
		Assert.True(ok("{\"errors\":0}"));
		Assert.True(ok(""));
		Assert.True(ok("<html>"));

		Driver.SetNetwork(false);
		bool? result = null;
		Assert.False(Manager.SendSendRequest("test", RequestObject.Live, "m", new[] { Omer }, s => result = s));
		Frames(2);
		Assert.Null(result);
		Assert.Contains("Please check your internet connection", Tree());
		Click("CloseButton2");
		Driver.SetNetwork(true);

		SignIn();
		Open(W.Inbox);
		// The gift was taken elsewhere: the delete fails, so no life is granted.
		WriteJson("server.json", new { last_msg_id = 3, requests = new object[0] });
		Click("ItemButton", 0);
		Click("ItemButton", 2);
		Done();
		Assert.Equal(5, Singleton<UserData>.Instance.Lives);
		Assert.Contains("Some messages have not been sent", Tree());
		NoExceptions();
	}

	[Fact]
	public void EachSentOrAskedFlagKeepsItsOwnInterval()
	{
		Setting("auto_request_life_on_send", "false");
		SignIn();
		// A send or ask to the players (the others unticked) that fails on the way sets no flag:
		// the refreshed list still holds them for a retry.
		foreach (W type in new[] { W.SendLives, W.RequestLives })
		{
			Open(type);
			for (int i = 3; i < 6; i++)
				Click("ItemButton", i);
			Driver.Click("DoneButton", -1);
			Driver.SetNetwork(false);
			Frames(3);
			Driver.SetNetwork(true);
			Assert.Equal(6, Rows());
			Click("CloseButton");
		}
		Open(W.SendLives);
		Done();
		Assert.Equal(0, Rows());
		Click("CloseButton");
		// The players can still be asked for lives; the invited stay out for a day.
		Open(W.RequestLives);
		Assert.Equal(3, Rows());
		Click("CloseButton");
		Setting("social_send_life_interval", "0");
		Open(W.SendLives);
		Assert.Equal(3, Rows());
	}
}
