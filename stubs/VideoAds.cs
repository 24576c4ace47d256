// Stand-in for the video ads SDK: a request loads a blank video a frame later (none offline); showing plays it for a second.
using System;
using System.Collections;
using UnityEngine;

public class VideoAds : MonoBehaviour, IVideoAds
{
	public event Action<bool> VideoEnded;

	bool loaded;

	public void RequestVideos()
	{
		Driver.NextFrame(() =>
		{
			if (!loaded && Application.internetReachability != NetworkReachability.NotReachable)
			{
				loaded = true;
				Driver.Log("Ads video loaded");
			}
		});
	}

	public void ShowVideo()
	{
		if (loaded)
		{
			loaded = false;
			StartCoroutine(Play());
		}
		else
			Driver.NextFrame(() => End(false));
	}

	IEnumerator Play()
	{
		Driver.Log("Ads video playing");
		yield return new WaitForSeconds(1f);
		End(true);
	}

	void End(bool complete)
	{
		Driver.Log(complete ? "Ads video watched" : "Ads no video to show");
		if (VideoEnded != null)
			VideoEnded(complete);
	}
}
