/*
 * Runs a login screen that lives in its own scene and is loaded additively. The static Show stores
 * the source, the completion callback and the three-step flag in static fields before the scene
 * loads, and the new instance reads them in Start. The login request goes through SocialManager,
 * and its OnFacebookLogin result decides what happens next: close at once, close after a scores
 * update, or re-enable input after a failure. While a login or a secondary dialog is pending, the
 * button and back-key handlers are detached, and they are reattached if that step fails. The
 * completion callback runs from OnDestroy unless a successful login passed it on to the invites
 * popup.
 */
using UnityEngine;
using System;

public class FacebookLoginController : MonoBehaviour
{
    private const string ScreenID="ViberLogin";
    private const string ScreenIDVer2="FacebookLoginV2";
    private const string ScreenIDVer3="FacebookLoginV3";
    /// <summary>
    /// Set by Show. Start uses it to push the screen and to decide popInvites, and the invites
    /// popup receives it as its source.
    /// </summary>
    static private string currentScreenID = "FacebookLogin";

    /// <summary>
    /// These three are static because Show runs before the scene's instance exists, so they are the
    /// only way to hand data to Start and the handlers.
    /// </summary>
    static private string source;
    static private Action onComplete;
    static private bool threeStepsLogin;

    public GameObject ScreenHolder;
    public MAButton CloseButton;
    public MAButton CloseButton2;
    public MAButton LoginButton;
    
    /// <summary>
    /// Cleared when a successful login gives the callback to the invites popup, so that OnDestroy
    /// does not run it a second time.
    /// </summary>
    private bool completeOnClose = true;
    private bool popInvites;
    /// <summary>
    /// When false, the first close or back press opens LoginTwoStepsController instead of closing
    /// the screen.
    /// </summary>
    private bool canCloseOnClick = true;
    /// <summary>
    /// True in three-step mode. The screen then stays open behind a loading overlay until
    /// ScoresDataHelper reports a scores update.
    /// </summary>
    private bool waitForScoresUpdate;
    
    void OnDestroy()
    {
        source = null;

        // The field is cleared before the call, so a callback that calls Show again keeps the new
        // callback that Show stores.
        Action tempComplete = onComplete;
        onComplete = null;
        if(tempComplete != null && completeOnClose)
            tempComplete();
    }
    
    void HandleInvitablesUpdated()
    {
        // Unsubscribes first so it handles a single update. It then either hands the callback to
        // the invites popup or runs it directly.
        FriendsDataHelper.Instance.InvitablesUpdated -= HandleInvitablesUpdated;
        
        if(FriendsDataHelper.Instance.IsInvitablesUpdated)
        {
            FacebookInvitesController.ShowPop(currentScreenID, onComplete);
            onComplete = null;
        }
        else
        {
            if(onComplete != null)
                onComplete();
            onComplete = null;
        }
    }

    void OnEnable()
    {
        AppHelper.OnBackPressed+=HandleOnBackPressed;
        
        SocialManager.OnFacebookLogin+=HandleOnFacebookLogin;
        
        CloseButton.OnClicked+=HandleOnCloseClicked;
        if(CloseButton2)
            CloseButton2.OnClicked+=HandleOnCloseClicked;
        LoginButton.OnClicked+=HandleOnLoginClicked;
    }
    void OnDisable()
    {
        AppHelper.OnBackPressed-=HandleOnBackPressed;
        
        SocialManager.OnFacebookLogin-=HandleOnFacebookLogin;
        
        CloseButton.OnClicked-=HandleOnCloseClicked;
        if(CloseButton2)
            CloseButton2.OnClicked-=HandleOnCloseClicked;
        LoginButton.OnClicked-=HandleOnLoginClicked;
    }
    
    void Start()
    {
        UIManager.PushScreen(currentScreenID, false);
        if(currentScreenID==ScreenIDVer3)
            popInvites=true;

        // In three-step mode, setting splash_login_insist to true makes the first close attempt go
        // to the two-step dialog.
        if(threeStepsLogin)
        {
            waitForScoresUpdate=true;
            canCloseOnClick=!SettingsData.GetDefaultBool("splash_login_insist", false);
        }
    }
    
    void HandleOnLoginClicked(GameObject gameObject)
    {
        // Input is detached while the login is pending, so close, back and login cannot fire
        // again. OnLoginFail reattaches it.
        AppHelper.OnBackPressed-=HandleOnBackPressed;
        
        CloseButton.OnClicked-=HandleOnCloseClicked;
        if(CloseButton2)
            CloseButton2.OnClicked-=HandleOnCloseClicked;
        LoginButton.OnClicked-=HandleOnLoginClicked;

        // The overlay is shown only in three-step mode. OnLoginFail or HandleOnScoresUpdate hides
        // it.
        if(waitForScoresUpdate)
            UIUtils.ShowLoading();
        
        Singleton<SocialManager>.Instance.Login(source);
    }
    void HandleOnBackPressed()
    {
        HandleOnCloseClicked(null);
    }
    void HandleOnCloseClicked(GameObject gameObject)
    {
        if(canCloseOnClick)
        {
            // ScreenHolder may already be closed (inactive until the frame ends) or destroyed when
            // this runs from a late callback, hence the check, so the screen is popped only once.
            if(ScreenHolder && ScreenHolder.activeSelf)
            {
                // The steps run in this order: pop the screen, hide the holder so the activeSelf
                // check fails on later calls, then destroy it.
                UIManager.PopScreen();
                ScreenHolder.SetActive(false);
                Destroy(ScreenHolder);
            }
        }
        else
        {
            // Reset so that the next close, for example from HandleTwoStepsLogin, really closes
            // the screen.
            canCloseOnClick=true;
            
            AppHelper.OnBackPressed-=HandleOnBackPressed;

            CloseButton.OnClicked-=HandleOnCloseClicked;
            if(CloseButton2)
                CloseButton2.OnClicked-=HandleOnCloseClicked;
            LoginButton.OnClicked-=HandleOnLoginClicked;
            
            // Input stays detached while the two-step dialog is up. HandleTwoStepsLogin either
            // closes this screen or reattaches the handlers.
            LoginTwoStepsController.ShowLogin(HandleTwoStepsLogin);
        }
    }
    
    void HandleTwoStepsLogin()
    {
        // Unity's != null also reports false for a destroyed ScreenHolder, so a closed screen is
        // not closed again.
        if(LoginTwoStepsController.CanCloseWindow && ScreenHolder!=null)
            HandleOnCloseClicked(null);
        else
        {
            AppHelper.OnBackPressed+=HandleOnBackPressed;
            
            CloseButton.OnClicked+=HandleOnCloseClicked;
            if(CloseButton2)
                CloseButton2.OnClicked+=HandleOnCloseClicked;
            LoginButton.OnClicked+=HandleOnLoginClicked;
        }
    }

	void HandleOnFacebookLogin(bool isSuccess)
    {
        if(isSuccess)
            OnLoginSuccess();
        else
            OnLoginFail();
    }
    void OnLoginSuccess()
    {
        if(popInvites)
        {
            completeOnClose=false;

            // If the invitables are already updated, the popup opens now. Otherwise its opening
            // waits for the next InvitablesUpdated event.
            if(FriendsDataHelper.Instance.IsInvitablesUpdated)
                FacebookInvitesController.ShowPop(currentScreenID, onComplete);
            else
            {
                // The callback is copied locally because the close below runs OnDestroy, which
                // nulls the static onComplete before the invitables arrive.
                Action nextComplete = onComplete;
                // Declared as null first so the anonymous method can refer to itself when it
                // unsubscribes.
                Action handleInvitablesUpdated=null;
                handleInvitablesUpdated = delegate()
                {
                    FriendsDataHelper.Instance.InvitablesUpdated -= handleInvitablesUpdated;
                    
                    if(FriendsDataHelper.Instance.IsInvitablesUpdated)
                    {
                        FacebookInvitesController.ShowPop(currentScreenID, nextComplete);
                        nextComplete = null;
                    }
                    else
                    {
                        if(nextComplete != null)
                            nextComplete();
                        nextComplete = null;
                    }
                };
                FriendsDataHelper.Instance.InvitablesUpdated += handleInvitablesUpdated;
            }
        }
        
        // Outside three-step mode the screen closes right away. Otherwise input is detached and
        // closing waits for HandleOnScoresUpdate.
        if(!waitForScoresUpdate)
            HandleOnCloseClicked(null);
        else
        {
            AppHelper.OnBackPressed-=HandleOnBackPressed;
            
            CloseButton.OnClicked-=HandleOnCloseClicked;
            if(CloseButton2)
                CloseButton2.OnClicked-=HandleOnCloseClicked;
            LoginButton.OnClicked-=HandleOnLoginClicked;
            
            ScoresDataHelper.OnScoresUpdate += HandleOnScoresUpdate;
        }
    }
    void OnLoginFail()
    {
        // Hides the overlay that HandleOnLoginClicked showed in three-step mode, then restores
        // input so the user can retry.
        if(waitForScoresUpdate)
            UIUtils.HideLoading();
        
        AppHelper.OnBackPressed+=HandleOnBackPressed;
        
        CloseButton.OnClicked+=HandleOnCloseClicked;
        if(CloseButton2)
            CloseButton2.OnClicked+=HandleOnCloseClicked;
        LoginButton.OnClicked+=HandleOnLoginClicked;

        // The connection error notice appears only when AppHelper reports the network as
        // reachable.
        if(AppHelper.IsNetworkReachable)
            NativeNotification.Show("Sorry...", "Connection error\nPlease try again later.");
    }
    void HandleOnScoresUpdate(bool isSuccess)
    {
        // The handler unsubscribes so it runs only once. isSuccess is ignored, and forcing
        // canCloseOnClick lets the close go through even when the setting demands insistence.
        ScoresDataHelper.OnScoresUpdate -= HandleOnScoresUpdate;
        UIUtils.HideLoading();

        canCloseOnClick=true;
        HandleOnCloseClicked(null);
    }
    
    static public void Show(string source, Action onComplete, string screenID="FacebookLogin", bool threeStepsLogin = false)
    {
        // The default id maps to ScreenID. Any id other than the three known constants also falls
        // back to ScreenID in the switch below.
        if(screenID=="FacebookLogin")
            screenID=ScreenID;

        FacebookLoginController.source = source;
        FacebookLoginController.onComplete=onComplete;
        FacebookLoginController.threeStepsLogin = threeStepsLogin;
        
        switch(screenID)
        {
            case ScreenID:
                currentScreenID = ScreenID;
                Application.LoadLevelAdditive(ScreenID);
                break;
            case ScreenIDVer2:
                currentScreenID = ScreenIDVer2;
                Application.LoadLevelAdditive(ScreenIDVer2);
                break;
            case ScreenIDVer3:
                currentScreenID = ScreenIDVer3;
                Application.LoadLevelAdditive(ScreenIDVer3);
                break;
            default:
                currentScreenID = ScreenID;
                Application.LoadLevelAdditive(ScreenID);
                break;
        }
    }

    static public void ShowCheckVersion(string source, Action onComplete)
    {
        // The facebook_login_ver2 setting chooses the V2 scene. When it is absent or false, the
        // default screen is used.
        if(SettingsData.GetDefaultBool("facebook_login_ver2",false))
            Show(source, onComplete, ScreenIDVer2);
        else
            Show(source, onComplete);
    }
}
