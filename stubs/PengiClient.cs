// Stand-in for the game server client: app requests and scores kept in server.json, answered a frame later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class PengiClient : Singleton<PengiClient>
{
	class Store
	{
		public int last_msg_id;
		public List<Request> requests = new List<Request>();
		public List<Score> scores = new List<Score>();
	}

	class Request
	{
		public string msg_id;
		public string recipient;
		public string message;
		public string sender_id;
		public string sender_name;
		public int active;
		public string @object;
		public string type;
		public string data;
	}

	class Score
	{
		public string user_id;
		public int level;
		public int score;
	}

	const string NoErrors = "{\"errors\":0}";

	static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "server.json"); }
	}

	static void Save(Store store)
	{
		File.WriteAllText(FilePath, JsonConvert.SerializeObject(store, Formatting.Indented));
	}

	/// <summary>
	/// The server's work runs a frame later on the stored data; a null answer, or no network, is a failure.
	/// </summary>
	static void Answer(Action<bool, string> cb, Func<Store, string> work)
	{
		Driver.NextFrame(() =>
		{
			string answer = null;
			if (Application.internetReachability != NetworkReachability.NotReachable)
				answer = work(File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store());
			cb(answer != null, answer);
		});
	}

	static string SignedInUser
	{
		get { return UserData.GetValueStr("UserID", null); }
	}

	public void AppRequest(string message, string caption, string description, string imageUrl, string actionLink, string userId, string senderId, string senderName, string accessToken, string[] toIDs, string data, RequestObject requestObject, SocialActionType actionType, Action<bool, string> cb)
	{
		Answer(cb, store =>
		{
			foreach (string to in toIDs)
			{
				store.last_msg_id = Math.Max(store.last_msg_id, store.requests.Select(r => int.TryParse(r.msg_id, out int n) ? n : 0).DefaultIfEmpty().Max()) + 1;
				store.requests.Add(new Request { msg_id = store.last_msg_id.ToString(), recipient = to, message = message, sender_id = Uri.EscapeDataString(senderId),
					sender_name = senderName, active = 1, @object = requestObject.ToString(), type = actionType.ToString(), data = data });
				Driver.Log("Server request " + store.last_msg_id + " " + actionType + " " + requestObject + " to " + to);
			}
			Save(store);
			return NoErrors;
		});
	}

	public void GetAppRequests(Action<bool, string> cb)
	{
		Answer(cb, store => JsonConvert.SerializeObject(new { data = store.requests.Where(r => r.recipient == SignedInUser) }));
	}

	/// <summary>
	/// Fails when the signed-in user has no request with that id (already deleted).
	/// </summary>
	public void DeleteAppRequest(string requestId, Action<bool, string> cb)
	{
		Answer(cb, store =>
		{
			if (store.requests.RemoveAll(r => r.msg_id == requestId && r.recipient == SignedInUser) == 0)
				return null;
			Save(store);
			Driver.Log("Server deleted request " + requestId);
			return NoErrors;
		});
	}

	/// <summary>
	/// The short link carries the inviting device and the gems the invite gives.
	/// </summary>
	public void GetInviteUrl(string deviceId, int gems, Action<bool, string> cb)
	{
		Answer(cb, store => JsonConvert.SerializeObject(new { data = new { data = string.Format("{0}?d={1}&g={2}",
			SettingsData.GetDefault("invite_url_facebook", "http://www.replacethis.com"), Uri.EscapeDataString(deviceId), gems) } }));
	}

	public void GetScores(Action<bool, string> cb)
	{
		Answer(cb, store => JsonConvert.SerializeObject(new { data = store.scores }));
	}
}
