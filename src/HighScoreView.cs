/*
 * Shows the leaderboard for the level in CurrentLevel. Start picks the connected or not-connected
 * layout from the social login state. When connected, RefreshLeaderboard merges the player's score
 * into the friends' scores and rebuilds one row per entry, then adds optional invite buttons under
 * FriendsTransform. Row positions, ranks and the scroll length are all derived from the counts of
 * friendsList and inviteFriendsList, so those lists must hold exactly the rows currently shown.
 * Login and score-update events drive the later switch from the connect prompt to the leaderboard.
 */
using System.Collections.Generic;
using UnityEngine;

public class HighScoreView : MonoBehaviour
{
    public static HighScoreView Instance;
    public HighScoreFriend HighScoreFriendPrefab;
    public InviteFriendsSingleButton HighScoreInvitePrefab;
    public GameObject NotConnectedGameObject;
    public GameObject ConnectedGameObject; 
    public GameObject NotConnectedInfo;
    public GameObject NotConnectedLoading;
    public tk2dUIScrollableArea ScrollableArea;
    public Transform FriendsTransform;
    public HighScoreFriend UserHighScoreObject;
    public Transform topLocator;
    public Transform bottomLocator;
    public float FriendObjectHeight = 1f;
    public MAButton ConnetButton;
    public static int CurrentLevel = 1;

    private HeartButtonBehaviour heartBehaviour;
    private bool connected;
    private List<HighScoreFriend> friendsList;
    private List<InviteFriendsSingleButton> inviteFriendsList;

    public GameObject InviteFriendsGameObject;
    public MAButton InviteFriendsButton;
    private bool showInviteFriendsButton;
    public float ScrollInviteFriendsVisibleAreaLength = 3.5f;

    public string ScreenSource = "leaderboard";

    private void Start()
    {
        Instance = this;
        friendsList = new List<HighScoreFriend>();
        inviteFriendsList = new List<InviteFriendsSingleButton>();
        // The setting string is parsed case-insensitively into the enum, so the default "send"
        // maps to HeartButtonBehaviour.Send.
        heartBehaviour = (HeartButtonBehaviour)System.Enum.Parse(typeof(HeartButtonBehaviour), SettingsData.GetDefault("leaderboard_heart_behaviour", "send"), true);

        int level = CurrentLevel;

        // Level 0 stops here, before any layout is chosen.
        if (level == 0)
        {
            return;
        }

        // This runs before showInviteFriendsButton is read from settings, so its internal
        // ShowInviteFriendsGameObject call has no effect yet. That is why the connected branch
        // below calls it again.
        ToggleViewState(Singleton<SocialManager>.Instance.IsLoggedInVisual, true);

        if (SettingsData.GetDefaultBool("leaderboard_invite_friends_button", true))
        {
            showInviteFriendsButton = true;
        }

        if (!connected)
        {
            int playerScore = ScoresDataHelper.Instance.GetPlayerScore(level);
            SetUserHighScore(Singleton<SocialManager>.Instance.UserName, playerScore.ToString(), Singleton<SocialManager>.Instance.Provider.UserID);
        }
        else
        {
            RefreshLeaderboard();
            ShowInviteFriendsGameObject();
        }
        
    }

    private void OnEnable() {
        // Each subscription is removed in OnDisable, so an inactive view gets no clicks, logins or
        // score updates.
        ConnetButton.OnClicked += HandleOnConnectClicked;
        SocialManager.OnFacebookLogin += HandleOnFacebookLogin;
        ScoresDataHelper.OnScoresUpdate += HandleOnScoresUpdate;
        
        InviteFriendsButton.OnClicked += HandleOnInviteFriendsClicked;
        
    }

    private void OnDisable() {
        ConnetButton.OnClicked -= HandleOnConnectClicked;
        SocialManager.OnFacebookLogin -= HandleOnFacebookLogin;
        ScoresDataHelper.OnScoresUpdate -= HandleOnScoresUpdate;
        
        InviteFriendsButton.OnClicked -= HandleOnInviteFriendsClicked;
        
    }

    void HandleOnInviteFriendsClicked (GameObject gameObject)
    {
        string source = "leaderboard";

        if (!string.IsNullOrEmpty(ScreenSource))
            source = ScreenSource;

        // The analytics event name is built from the source, e.g.
        // "leaderboard_invite_friends_clicked" when ScreenSource is empty or "leaderboard".
        Singleton<AnalyticsManager>.Instance.Track(source + "_invite_friends_clicked");
        // ShowInvite is handed over as a callback taking a completion action, which it forwards to
        // the invite controller.
        Singleton<ActionManager>.Instance.HandleActionSynced(ShowInvite);
    }

    private void ShowInvite(System.Action onComplete)
    {
        InviteFriendsController.ShowControllerByBehaviour(ScreenSource, SettingsData.GetDefault("invite_leaderboard_behavior"), onComplete);
    }

    private void ShowInviteFriendsGameObject()
    {
        if (showInviteFriendsButton)
        {
            // Shortens the scroll viewport so the invite button has room below the list.
            ScrollableArea.VisibleAreaLength = ScrollInviteFriendsVisibleAreaLength;
            InviteFriendsGameObject.SetActive(true);
        }
    }

    void HandleOnConnectClicked (GameObject gameObject)
    {
        // Swaps the connect prompt for the loading indicator. A failed login returns through
        // HandleOnFacebookLogin(false), which restores the prompt.
        NotConnectedInfo.SetActive(false);
        NotConnectedLoading.SetActive(true);
        Singleton<SocialManager>.Instance.Login("leaderboard");
    }

    void HandleOnFacebookLogin (bool isSuccess)
    {
		// On success, showLeaderboard false only records the connected flag. The layout switches
		// later, when HandleOnScoresUpdate fires.
		ToggleViewState(isSuccess, false);
    }
    
    /// <summary>
    /// isSuccess is ignored: the list is rebuilt from whatever scores are stored, and the connected
    /// layout is shown.
    /// </summary>
    void HandleOnScoresUpdate (bool isSuccess)
    {
        RefreshLeaderboard();
        ToggleViewState(true, true);
    }

    void RefreshLeaderboard ()
    {
        SocialManager.RefreshInboxOutboxTexts();

        ClearHighScores();

        int level = CurrentLevel;

        // The player's row goes before the first friend with a strictly lower score. For friends
        // 500, 300, 100 and a player score of 300, the order is 500, 300, player, 100, so a tie
        // keeps the friend first.
        bool playerScoreInserted = false;
        int playerScore = ScoresDataHelper.Instance.GetPlayerScore(level);
        List<ScoresDataHelper.ScoreDetails> friendsScores = ScoresDataHelper.Instance.GetFriendScores(level);
        
        if (friendsScores != null)
        {
            foreach (ScoresDataHelper.ScoreDetails detail in friendsScores)
            {
                if (!playerScoreInserted && playerScore > detail.Score)
                {
                    playerScoreInserted = true;
                    AppendHighScore(Singleton<SocialManager>.Instance.UserName, string.Format("{0}", playerScore), false, Singleton<SocialManager>.Instance.UserFbId);
                }
                
                // The same flag turns the row's heart button on, and it means either "can send" or
                // "can request" depending on the configured behaviour.
                bool canSendLife = heartBehaviour == HeartButtonBehaviour.Send ? detail.User.CanSendLife : detail.User.CanRequestLife;
                
                AppendHighScore(detail.User.Name, string.Format("{0}", detail.Score), canSendLife, detail.User.FacebookId);
            }
        }  
        
        // Covers a null or empty friend list, and a player who beats no friend: the player's row
        // goes last.
        if (!playerScoreInserted)
        {
            playerScoreInserted = true;
            AppendHighScore(Singleton<SocialManager>.Instance.UserName, string.Format("{0}", playerScore), false, Singleton<SocialManager>.Instance.Provider.UserID);
        }

        for (int i = 0; i < SettingsData.GetDefaultInt("leaderboard_invite_buttons_count", 0); i++)
        {
            InviteFriendsSingleButton inviteFriends = Instantiate(HighScoreInvitePrefab) as InviteFriendsSingleButton;
            inviteFriends.ScreenSource = ScreenSource;
            inviteFriends.transform.parent = FriendsTransform;
            // Invite buttons continue below the rows. With 4 rows and a height of 1, the first
            // sits at y = -4 and the second at y = -5.
            inviteFriends.transform.localPosition = new Vector3(0, -1 * friendsList.Count * FriendObjectHeight + -1 * inviteFriendsList.Count * FriendObjectHeight, 0);
            inviteFriends.transform.localScale = Vector3.one;
            inviteFriendsList.Add(inviteFriends);
        }

        CalculateContentLength();
    }

    public void ToggleViewState(bool _connected, bool showLeaderboard)
    {
        connected = _connected;

        if (connected)
        {
            // Connected with showLeaderboard false changes only the stored flag, not what is
            // shown.
            if (showLeaderboard)
            {
                NotConnectedGameObject.SetActive(false);
                ShowInviteFriendsGameObject();
                ConnectedGameObject.SetActive(true);
            }
        }
        else
        {
            NotConnectedGameObject.SetActive(true);
            ConnectedGameObject.SetActive(false);
            
            NotConnectedInfo.SetActive(true);
            NotConnectedLoading.SetActive(false);
        }
    }

    public void SetUserHighScore(string friendName, string score, string fbId)
    {
        // Only the text before the first space is shown, e.g. "Ann Lee" becomes "Ann".
        friendName = friendName.Split(' ')[0];
        UserHighScoreObject.FriendName = friendName;
        UserHighScoreObject.FriendScore = score;
        if (score == "0")
        {
            UserHighScoreObject.FriendRank = string.Empty;
        }
        
        if (!string.IsNullOrEmpty(fbId))
        {
            // The picture arrives asynchronously through SetFriendImage. The row object is passed
            // along so the callback knows which row to update.
            Singleton<SocialManager>.Instance.GetImage(fbId, SetFriendImage, UserHighScoreObject, 65, 60);
        }
    }

    public void AppendHighScore(string friendName, string friendScore, bool hasLifeButton, string fbId)
    {
        friendName = friendName.Split(' ')[0];
        
        HighScoreFriend friendRow = Instantiate(HighScoreFriendPrefab) as HighScoreFriend;
        friendRow.FriendName = friendName;
        friendRow.FriendScore = friendScore;
        if (friendScore == "0")
        {
            friendRow.FriendRank = string.Empty;
        }
        else
        {
            // The rank is the count before this row is added, so it is 1-based. Rows with score
            // "0" get no rank label but still use up a rank number.
            friendRow.FriendRank = string.Empty + (friendsList.Count + 1);
        }

        friendRow.FacebookId = fbId;

        if (!string.IsNullOrEmpty(fbId))
        {
            Singleton<SocialManager>.Instance.GetImage(fbId, SetFriendImage, friendRow, 65, 60);
        }
        
        friendRow.transform.parent = FriendsTransform;
        // Each row sits one FriendObjectHeight below the last; the third row (count 2) at height 1
        // lands at y = -2.
        friendRow.transform.localPosition = new Vector3(0, -1 * friendsList.Count * FriendObjectHeight, 0);
        friendRow.transform.localScale = Vector3.one;
        // The send-life button is optional on the prefab and is only toggled when present.
        if (friendRow.SendLifeButton)
        {
            if (hasLifeButton)
            {
                friendRow.SendLifeButton.gameObject.SetActive(true);
            }
            else
            {
                friendRow.SendLifeButton.gameObject.SetActive(false);
            }
        }
        
        friendRow.topPosition = topLocator;
        friendRow.bottomPosition = bottomLocator;
        friendRow.heartBehaviour = heartBehaviour;
        
        friendsList.Add(friendRow);
        
        CalculateContentLength();
    }

    public void ClearHighScores()
    {
        foreach (HighScoreFriend friendRow in friendsList)
        {
            Destroy(friendRow.gameObject);
        }
        
        // Clearing resets the counts that the next rows use for rank and position.
        friendsList.Clear();
        
        foreach (InviteFriendsSingleButton inviteFriends in inviteFriendsList)
        {
            Destroy(inviteFriends.gameObject);
        }
        
        inviteFriendsList.Clear();
    }
    
    private void CalculateContentLength ()
    {
        // For example, 5 rows and 2 invite buttons at height 1 give a content length of 7.
        ScrollableArea.ContentLength = friendsList.Count * FriendObjectHeight + inviteFriendsList.Count * FriendObjectHeight;
    }

    private void SetFriendImage(Sprite sprite, object clone)
    {
        HighScoreFriend friendClone = (HighScoreFriend)clone;

        // The image is skipped when no sprite came back or the row reference is missing.
        if (sprite != null && friendClone != null)
        {
            friendClone.FriendImage = sprite;
        }
    }
}
