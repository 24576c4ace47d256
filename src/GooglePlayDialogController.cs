/*
 * Shows a Google Play menu scene with buttons for achievements, leaderboard and quests. Each
 * button waits for network reachability and then opens the Google Play UI, or starts a connection
 * if the user is not logged in. A static flag marks that a Google Play UI or connection was
 * started. It is cleared when the app resumes or the dialog is disabled.
 */
using UnityEngine;

public class GooglePlayDialogController : MonoBehaviour
{
    private const string ScreenID="GooglePlayDialog";
    
    public GameObject RootElement;
    public MAButton CloseButton;
    public MAButton AchievementsButton;
    public MAButton LeaderboardButton;
    public MAButton QuestsButton;

    static public bool IsGooglePlayInProgress
    {
        get
        {
            return isGooglePlayInProgress;
        }
    }
    
    /// <summary>
    /// Set by the three Show methods. It is cleared in OnApplicationPause(false) and OnDisable.
    /// </summary>
    static private bool isGooglePlayInProgress;
    
    static public void Show()
    {
        Application.LoadLevelAdditive(ScreenID);
    }
    
    void Start()
    {
        UIManager.PushScreen(ScreenID, false);
    }

    void OnEnable()
    {
        AppHelper.OnBackPressed += HandleBackPressed;
        
        CloseButton.OnClicked += HandleCloseClicked;
        AchievementsButton.OnClicked += HandleAchievementsClicked;
        LeaderboardButton.OnClicked += HandleLeaderboardsClicked;
        QuestsButton.OnClicked += HandleQuestsClicked;
    }
    void OnDisable()
    {
        // The flag is cleared here so it cannot stay set after the dialog is gone.
        isGooglePlayInProgress=false;
        
        AppHelper.OnBackPressed -= HandleBackPressed;
        
        CloseButton.OnClicked -= HandleCloseClicked;
        AchievementsButton.OnClicked -= HandleAchievementsClicked;
        LeaderboardButton.OnClicked -= HandleLeaderboardsClicked;
        QuestsButton.OnClicked -= HandleQuestsClicked;
    }

    void HandleBackPressed()
    {
        HandleCloseClicked(null);
    }
    void HandleCloseClicked(GameObject gameObject)
    {
        UIManager.PopScreen();
        
        RootElement.SetActive(false);
        Destroy(RootElement);
    }
    void HandleAchievementsClicked(GameObject gameObject)
    {
        // The call runs only once the network is reachable. The second argument is passed as null.
        AppHelper.ExecuteWhenNetworkReachable(ShowAchievements, null);
    }
    void ShowAchievements()
    {
        isGooglePlayInProgress=true;
        // When the user is not logged in, this only starts a connection, and the achievements UI
        // is not opened by this call.
        if(Singleton<SocialManager>.Instance.IsLoggedInGooglePlayGames())
        {
            Singleton<AnalyticsManager>.Instance.Track("open_achievements");
            SA_Singleton<GooglePlayManager>.instance.showAchievementsUI();
        }
        else
            SA_Singleton<GooglePlayConnection>.instance.connect();
    }
    void HandleLeaderboardsClicked(GameObject gameObject)
    {
        AppHelper.ExecuteWhenNetworkReachable(ShowLeaderboards, null);
    }
    void ShowLeaderboards()
    {
        isGooglePlayInProgress=true;
        if(Singleton<SocialManager>.Instance.IsLoggedInGooglePlayGames())
        {
            Singleton<AnalyticsManager>.Instance.Track("open_leaderboards");
            // Always shows the single total-score leaderboard by its fixed id.
            SA_Singleton<GooglePlayManager>.instance.showLeaderBoard("leaderboard_total_score_leaderboard");
        }
        else
            SA_Singleton<GooglePlayConnection>.instance.connect();
    }
    void HandleQuestsClicked(GameObject gameObject)
    {
        AppHelper.ExecuteWhenNetworkReachable(ShowQuests, null);
    }
    void ShowQuests()
    {
        isGooglePlayInProgress=true;
        if(Singleton<SocialManager>.Instance.IsLoggedInGooglePlayGames())
        {
            Singleton<AnalyticsManager>.Instance.Track("open_quests");
            SA_Singleton<GooglePlayQuests>.instance.ShowQuests();
        }
        else
            SA_Singleton<GooglePlayConnection>.instance.connect();
    }
    
    /// <summary>
    /// Unity calls this with false when the app resumes, which happens after returning from the
    /// external Google Play UI.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if(!pauseStatus)
            isGooglePlayInProgress=false;
    }
}
