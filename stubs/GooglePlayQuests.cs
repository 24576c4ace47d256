// Stand-in for the Android Native plug-in's Play Games quests: the quests screen is a logged line.
using UnityEngine;

public class GooglePlayQuests : SA_Singleton<GooglePlayQuests>
{
	public void ShowQuests()
	{
		Driver.Log("GooglePlay quests");
	}
}
