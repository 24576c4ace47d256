/*
 * Runs a free-gems dialog scene that offers the offer wall or a rewarded video. Show stores the
 * source and callback statically before loading the scene. A fully watched video credits gems and
 * closes the dialog, and OnDestroy runs the callback on every close.
 */
using UnityEngine;
using System;

public class FreeGemsDialogController : MonoBehaviour
{
    private const string ScreenID="FreeGemsDialog";
    
	static private Action onComplete;
	
	public GameObject ScreenHolder;
	
	static private string Source;
	
	public MAButton SeeOfferButton;
	public MAButton WatchVideoButton;
	public MAButton CloseButton;
	
	void Start()
	{
		UIManager.PushScreen(ScreenID, false);
		
		// Videos are requested when the dialog opens, so that one may be ready by the time the
		// button is pressed.
		Singleton<VideoAds, IVideoAds>.Instance.RequestVideos();
	}
	
	void OnEnable()
	{
		AppHelper.OnBackPressed += HandleBackPressed;
		SeeOfferButton.OnClicked += HandleCompleteOffersClicked;
		WatchVideoButton.OnClicked += HandleWatchVideoButtonClicked;
		CloseButton.OnClicked += HandleOnClicked;
	}
	
	void OnDisable()
	{
		AppHelper.OnBackPressed -= HandleBackPressed;
		SeeOfferButton.OnClicked -= HandleCompleteOffersClicked;
		WatchVideoButton.OnClicked -= HandleWatchVideoButtonClicked;
		CloseButton.OnClicked -= HandleOnClicked;
	}
	
	void OnDestroy()
	{
        // Touches VideoAds only if an instance exists, so teardown does not depend on one being
        // there.
        if(Singleton<VideoAds>.InstanceExists)
		    Singleton<VideoAds, IVideoAds>.Instance.VideoEnded-=HandleVideoEnded;

		// The field is cleared before the call, so a callback that calls Show again keeps its new
		// value.
		Action tempComplete = onComplete;
		onComplete = null;
		if(tempComplete != null)
			tempComplete();
	}
	
	void HandleBackPressed ()
	{
		Close();
	}
	
	void HandleOnClicked (GameObject gameObject)
	{
		Close();
	}
	
	void Close()
	{
		UIManager.PopScreen();
		Destroy(ScreenHolder);
        
        // The offers_closed rules are evaluated on every close, including the close after a video
        // reward.
        Singleton<ActionManager>.Instance.EvaluateRules("offers_closed", null);
	}
	
	void HandleCompleteOffersClicked(GameObject gameObject)
	{
		MonetizationPlugin mp = FindObjectOfType<MonetizationPlugin>();
		if (mp == null)
        {
			Debug.LogError("Cannot find the MonetizationPlugin object!");
        }
        else
        {
			mp.OpenOfferWall(Source);
            
        }
	}
	
	void HandleWatchVideoButtonClicked (GameObject gameObject)
	{
        // The button is detached so a second tap cannot start another video. HandleVideoEnded
        // reattaches it.
        WatchVideoButton.OnClicked-=HandleWatchVideoButtonClicked;
        
		Singleton<AnalyticsManager>.Instance.Track("open_video_for_gems");
		ShowVideo();
	}

	void ShowVideo()
	{
		Singleton<VideoAds, IVideoAds>.Instance.VideoEnded += HandleVideoEnded;
		Singleton<VideoAds, IVideoAds>.Instance.ShowVideo();
	}

	void HandleVideoEnded (bool complete)
	{
		Singleton<VideoAds, IVideoAds>.Instance.VideoEnded -= HandleVideoEnded;
        WatchVideoButton.OnClicked+=HandleWatchVideoButtonClicked;
		if(complete)
		{
			Singleton<AnalyticsManager>.Instance.Track("video_received_gems");
			// The reward defaults to 1 gem, which produces "You received 1 Gem". A setting of 3
			// produces "You received 3 Gems".
			int gemsReceived = SettingsData.GetDefaultInt("watch_video_reward", 1);
			Singleton<UserData>.Instance.IncrementGems(gemsReceived, false);
			NativeNotification.Show("Congratulations", string.Format("You received {0} {1}", gemsReceived, (gemsReceived == 1) ? "Gem" : "Gems"));
			// An incomplete video leaves the dialog open with the button active again.
			Close();
		}
	}

    static public void Show(string source, Action onComplete)
    {
		FreeGemsDialogController.onComplete=onComplete;
		FreeGemsDialogController.Source = source;
        Application.LoadLevelAdditive(ScreenID);
    }
}
