/*
 * Shows a screen that asks the player to log in for a gem reward. ShowPop records analytics,
 * stores the reward amount and the completion callback in static fields, then loads the screen's
 * scene additively. The instance that the scene creates copies the callback in Awake, pushes its
 * screen onto the UI stack in Start and writes the reward text. A successful login, the back key
 * and the close button all end in HandleOnCloseClicked, which pops the screen, destroys
 * ScreenHolder and runs the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoginRequestController : MonoBehaviour
{
    private const string ScreenID = "LoginRequest";

    public GameObject ScreenHolder;

    public MAButton LoginButton;
    public MAButton CloseButton;

    public tk2dTextMesh RewardTextMesh;

    /// <summary>
    /// Static because ShowPop runs before the scene instance exists; Start reads it later to build
    /// the reward text.
    /// </summary>
    private static int gemRewardAmount;
    private static Action onComplete;
    private Action onCompleteAction;

    // Use this for initialization
    void Awake()
    {
        // Copies the static callback so that a later ShowPop call, which overwrites the static,
        // does not change the callback this screen runs on close.
        onCompleteAction = onComplete;
    }

    private void OnEnable()
    {
        AppHelper.OnBackPressed += HandleOnBackPressed;
        LoginButton.OnClicked += HandleOnLoginClicked;
        CloseButton.OnClicked += HandleOnCloseClicked;

        SocialManager.OnFacebookLogin += HandleOnFacebookLogin;
    }

    // Use this for initialization
    void Start()
    {
        UIManager.PushScreen(LoginRequestController.ScreenID, false);

        RewardTextMesh.text = string.Format("Get {0} free gems", gemRewardAmount);
        RewardTextMesh.Commit();
    }

    private void OnDisable()
    {
        AppHelper.OnBackPressed -= HandleOnBackPressed;
        LoginButton.OnClicked -= HandleOnLoginClicked;
        CloseButton.OnClicked -= HandleOnCloseClicked;

        SocialManager.OnFacebookLogin -= HandleOnFacebookLogin;
    }

    private void HandleOnFacebookLogin(bool isSuccess)
    {
        if (isSuccess)
        {
            // A failed login leaves the screen open, so the player can press login again or close
            // it.
            HandleOnCloseClicked(null);
        }
    }

    void HandleOnBackPressed()
    {
        HandleOnCloseClicked(null);
    }

    void HandleOnLoginClicked(GameObject gameObject)
    {
        Singleton<SocialManager>.Instance.Login("login_request");
    }

    void HandleOnCloseClicked(GameObject gameObject)
    {
        UIManager.PopScreen();

        ScreenHolder.SetActive(false);
        Destroy(ScreenHolder);

        if (onCompleteAction != null)
        {
            onCompleteAction.Invoke();
        }
    }

    public static void ShowPop(Action onComplete)
    {
        var dict = new Dictionary<string, string>
        {
            { "level_num", Singleton<GameManager>.Instance.CurrentLevel.ToString() },
            { "source", UIManager.TopScreen }
        };

        Singleton<AnalyticsManager>.Instance.Track("login_request_screen", dict);

        // 5 is passed as the default for the reward setting.
        gemRewardAmount = SettingsData.GetDefaultInt("fb_login_gems_reward", 5);

        LoginRequestController.onComplete = onComplete;
        Application.LoadLevelAdditive(LoginRequestController.ScreenID);
    }
}
