using System;
using UnityEngine;

/// <summary>
/// A friend from the address book. When a life or ball was last sent to the friend, or a life,
/// balls, a world unlock or an invite last asked of them, is kept in UserData under
/// "social_&lt;action&gt;_&lt;id&gt;" (Unix seconds), so the Can* flags hold across runs. Each flag is
/// true once its interval (seconds, from settings, a day by default) has passed.
/// </summary>
public class FacebookUser
{
	private const int Day = 86400;

	private string facebookId;
	private string name;
	private bool isPlayer;

	public FacebookUser(string id, string name, bool isPlayer)
	{
		this.facebookId = id;
		this.name = name;
		this.isPlayer = isPlayer;
	}

	public string FacebookId
	{
		get { return facebookId; }
	}

	public string Name
	{
		get { return name; }
	}

	/// <summary>
	/// A friend who does not play yet can only be invited.
	/// </summary>
	public bool IsInvitableFriend
	{
		get { return !isPlayer; }
	}

	// The flags do not look at IsInvitableFriend: the life lists fill up with non-players, whose
	// rows must still pass the life check (InboxPopup.AddMessagesFromList).
	public bool CanSendLife
	{
		get { return IsDue("sent_life", "social_send_life_interval"); }
	}

	public bool CanRequestLife
	{
		get { return IsDue("requested_life", "social_request_life_interval"); }
	}

	public bool CanRequestBalls
	{
		get { return IsDue("requested_balls", "social_request_balls_interval"); }
	}

	public bool CanRequestWorldUnlock
	{
		get { return IsDue("requested_world_unlock", "social_request_world_unlock_interval"); }
	}

	public bool CanInvite
	{
		get { return IsDue("invited", "social_invite_interval"); }
	}

	public void SentLife()
	{
		Mark("sent_life");
	}

	public void SentBall()
	{
		Mark("sent_ball");
	}

	public void RequestedLife()
	{
		Mark("requested_life");
	}

	public void RequestedBalls()
	{
		Mark("requested_balls");
	}

	public void RequestedWorldUnlock()
	{
		Mark("requested_world_unlock");
	}

	public void SetInvited()
	{
		Mark("invited");
	}

	/// <summary>
	/// Asynchronous; data is handed back with the picture.
	/// </summary>
	public void GetProfilePictureTexture(Action<Texture2D, object> callback, object data, int width, int height)
	{
		Singleton<SocialManager>.Instance.Provider.GetProfilePicture(facebookId, width, height, texture => callback(texture, data));
	}

	private string Key(string action)
	{
		return string.Format("social_{0}_{1}", action, facebookId);
	}

	private void Mark(string action)
	{
		UserData.SetValue(Key(action), DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), true);
	}

	private bool IsDue(string action, string intervalKey)
	{
		long last = long.Parse(UserData.GetValueStr(Key(action), "0"));
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds() - last >= SettingsData.GetDefaultInt(intervalKey, Day);
	}
}
