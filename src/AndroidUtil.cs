using UnityEngine;

public static class AndroidUtil
{
	/// <summary>
	/// The current Android activity, through the engine's Java bridge.
	/// </summary>
	public static AndroidJavaObject Activity
	{
		get
		{
			using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				return player.GetStatic<AndroidJavaObject>("currentActivity");
			}
		}
	}
}
