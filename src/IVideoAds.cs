using System;

public interface IVideoAds
{
	void RequestVideos();
	void ShowVideo();

	/// <summary>
	/// True when the video was watched to the end.
	/// </summary>
	event Action<bool> VideoEnded;
}
