// Stand-in for the Android Native plug-in's Play Games manager: the Play Games screens are a logged line.
using UnityEngine;

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public void showAchievementsUI()
	{
		Driver.Log("GooglePlay achievements");
	}

	public void showLeaderBoard(string leaderboardId)
	{
		Driver.Log("GooglePlay leaderboard " + leaderboardId);
	}
}
