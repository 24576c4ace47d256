using System;
using System.Collections.Generic;

/// <summary>
/// The signed-in user's address book, loaded by SocialManager at sign-in. Request senders missing
/// from it are added as players.
/// </summary>
public class FriendsDataHelper
{
	private List<FacebookUser> friends = new List<FacebookUser>();

	public static FriendsDataHelper Instance
	{
		get { return Singleton<SocialManager>.Instance.Friends; }
	}

	/// <summary>
	/// Raised after each load; IsInvitablesUpdated tells whether it succeeded.
	/// </summary>
	public event Action InvitablesUpdated;

	public bool IsInvitablesUpdated { get; private set; }

	public void Load(bool isSuccess, List<FacebookUser> loaded)
	{
		if (isSuccess)
			friends = loaded;

		IsInvitablesUpdated = isSuccess;

		if (InvitablesUpdated != null)
			InvitablesUpdated();
	}

	public FacebookUser GetFriend(string id)
	{
		return friends.Find(user => user.FacebookId == id);
	}

	public FacebookUser TryAddFriend(string id, string name)
	{
		FacebookUser user = GetFriend(id);
		if (user == null)
		{
			user = new FacebookUser(id, name, true);
			friends.Add(user);
		}
		return user;
	}

	/// <summary>
	/// A new list each call: the caller removes from it.
	/// </summary>
	public List<FacebookUser> GetPlayerFriends(Predicate<FacebookUser> match)
	{
		return friends.FindAll(user => !user.IsInvitableFriend && match(user));
	}

	public List<FacebookUser> GetNonPlayerFriends(Predicate<FacebookUser> match)
	{
		return friends.FindAll(user => user.IsInvitableFriend && match(user));
	}
}
