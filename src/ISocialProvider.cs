using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The sign-in service behind SocialManager.Provider. The device's sign-in plug-in implements it.
/// </summary>
public interface ISocialProvider
{
	string UserID { get; }
	string Name { get; }
	string FirstName { get; }

	/// <summary>
	/// Signs in; the callback gets false when offline or when the device has no account.
	/// </summary>
	void Login(Action<bool> callback);

	/// <summary>
	/// The signed-in user's address book, players and non-players alike.
	/// </summary>
	void GetFriends(Action<bool, List<FacebookUser>> callback);

	void GetProfilePicture(string userId, int width, int height, Action<Texture2D> callback);

	/// <summary>
	/// toIDs may be null: the provider then lets the user pick the friends.
	/// </summary>
	void InviteFriends(string message, string[] toIDs, Action<bool> callback);
}
