using UnityEngine;
using System.Linq;

/// <summary>
/// One level on the map. Its friends container holds the avatars of the friends who reached it,
/// and the player's own avatar on the level being played.
/// </summary>
public class MapLevel : MonoBehaviour
{
	public int Level;
	public MapFriendsController Friends;

	void Start()
	{
		Friends.SetLevel(Level);
		// Starts the container empty, with no avatar of the player's, as a move to this level does.
		Friends.ClearProfiles();

		if (Level == Singleton<GameManager>.Instance.CurrentLevel)
		{
			GameObject myProfile = Friends.AddSelfProfile(null);
			Singleton<SocialManager>.Instance.GetImage(Singleton<SocialManager>.Instance.UserFbId, (sprite, o) =>
			{
				Friends.UpdateImage(myProfile, sprite);
			}, null, 65, 60);
		}

		Friends.UpdateFriendImages();
	}

	void OnEnable()
	{
		ScoresDataHelper.OnScoresUpdate += HandleOnScoresUpdate;
	}

	void OnDisable()
	{
		ScoresDataHelper.OnScoresUpdate -= HandleOnScoresUpdate;
	}

	/// <summary>
	/// Scores that arrive later (a sign-in from the map) refill the level as Start does.
	/// </summary>
	void HandleOnScoresUpdate(bool isSuccess)
	{
		if (isSuccess)
		{
			Start();
		}
	}

	/// <summary>
	/// Moves the player's avatar to the given level, from whichever level holds it.
	/// </summary>
	public void MoveProfileToLevel(int level)
	{
		foreach (MapFriendsController friends in FindObjectsOfType<MapFriendsController>().Where(f => f.MyProfile != null))
		{
			friends.MoveProfileToLevel(level);
		}
	}
}
