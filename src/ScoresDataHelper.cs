using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Level scores of the signed-in user and the friends, fetched from the game server after sign-in.
/// Scores of users outside the address book are left out; a user's best score on a level counts.
/// </summary>
public class ScoresDataHelper
{
	public class ScoreDetails
	{
		public FacebookUser User;
		public int Score;
	}

	class ScoreData
	{
		public string user_id;
		public int level;
		public int score;
	}

	/// <summary>
	/// Raised once the fetch after each sign-in ends, false when it failed.
	/// </summary>
	public static event Action<bool> OnScoresUpdate;

	private List<ScoreData> scores;

	public static ScoresDataHelper Instance
	{
		get { return Singleton<SocialManager>.Instance.Scores; }
	}

	public void Load(bool isSuccess, string json)
	{
		if (isSuccess)
			scores = ServerResponse.GetData<List<ScoreData>>(json);

		if (OnScoresUpdate != null)
			OnScoresUpdate(isSuccess);
	}

	/// <summary>
	/// 0 while signed out or without a score on the level.
	/// </summary>
	public int GetPlayerScore(int level)
	{
		string playerId = Singleton<SocialManager>.Instance.UserFbId;
		if (scores == null)
			return 0;
		return scores.Where(s => s.user_id == playerId && s.level == level).Select(s => s.score).DefaultIfEmpty(0).Max();
	}

	/// <summary>
	/// Highest first; null before the scores arrive.
	/// </summary>
	public List<ScoreDetails> GetFriendScores(int level)
	{
		if (scores == null)
			return null;
		return FriendScores().Where(g => g.Any(s => s.level == level))
			.Select(g => new ScoreDetails { User = FriendsDataHelper.Instance.GetFriend(g.Key), Score = g.Where(s => s.level == level).Max(s => s.score) })
			.OrderByDescending(d => d.Score).ToList();
	}

	/// <summary>
	/// The friends whose highest level with a score is this one; null before the scores arrive.
	/// </summary>
	public List<FacebookUser> GetFriendsOnLevel(int level)
	{
		if (scores == null)
			return null;
		return FriendScores().Where(g => g.Max(s => s.level) == level).Select(g => FriendsDataHelper.Instance.GetFriend(g.Key)).ToList();
	}

	private IEnumerable<IGrouping<string, ScoreData>> FriendScores()
	{
		string playerId = Singleton<SocialManager>.Instance.UserFbId;
		return scores.Where(s => s.user_id != playerId && FriendsDataHelper.Instance.GetFriend(s.user_id) != null).GroupBy(s => s.user_id);
	}
}
