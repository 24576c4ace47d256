// Stand-in for the Viber sign-in SDK: signs in with the device account in viber.json and reads its address book.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class ViberSocialProvider : ISocialProvider
{
	class Account
	{
		public Person user;
		public List<Person> friends = new List<Person>();
	}

	class Person
	{
		public string id;
		public string name;
		public string first_name;
		public string token;
		public bool plays;
	}

	public string UserID { get; private set; }
	public string Name { get; private set; }
	public string FirstName { get; private set; }
	public string AccessToken { get; private set; }

	static bool Online
	{
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}

	static Account ReadAccount()
	{
		string path = Path.Combine(Application.persistentDataPath, "viber.json");
		return File.Exists(path) ? JsonConvert.DeserializeObject<Account>(File.ReadAllText(path)) : null;
	}

	public void Login(Action<bool> callback)
	{
		Driver.NextFrame(() =>
		{
			Account account = Online ? ReadAccount() : null;
			bool success = account != null && account.user != null && !string.IsNullOrEmpty(account.user.id);
			if (success)
			{
				UserID = account.user.id;
				Name = account.user.name;
				FirstName = account.user.first_name;
				AccessToken = account.user.token;
			}
			Driver.Log(success ? "Viber signed in " + UserID : "Viber sign-in failed");
			callback(success);
		});
	}

	public void GetFriends(Action<bool, List<FacebookUser>> callback)
	{
		Driver.NextFrame(() =>
		{
			Account account = Online && UserID != null ? ReadAccount() : null;
			if (account == null)
				callback(false, null);
			else
				callback(true, account.friends.Select(f => new FacebookUser(f.id, f.name, f.plays)).ToList());
		});
	}

	public void GetProfilePicture(string userId, int width, int height, Action<Texture2D> callback)
	{
		Driver.NextFrame(() => callback(Online ? new Texture2D(width, height) { name = userId } : null));
	}

	/// <summary>
	/// With toIDs null the user picks from the address book: every friend who does not play.
	/// </summary>
	public void InviteFriends(string message, string[] toIDs, Action<bool> callback)
	{
		Driver.NextFrame(() =>
		{
			Account account = Online && UserID != null ? ReadAccount() : null;
			if (account != null)
				foreach (string id in toIDs ?? account.friends.Where(f => !f.plays).Select(f => f.id).ToArray())
					Driver.Log("Viber invite " + id + ": " + message);
			callback(account != null);
		});
	}
}
