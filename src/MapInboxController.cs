/*
 * Drives a map button that works as a login button while the player is not logged in and as an
 * inbox button afterwards. It switches between LoginSprite and baseSprite, listens for login
 * results and request updates, and shows a badge with the pending-request count. A click either
 * starts a login and shows the loading indicator, or opens the inbox popup through ActionManager.
 * The isLoggingIn flag ties a login result to a click on this button, so only those results hide
 * the loading indicator or show the connection error.
 */
using UnityEngine;

public class MapInboxController : MonoBehaviour
{
    public GameObject GemCount;
    public GameObject[] MapInboxChildren;
    public MAButton InboxButton;
    public GameObject NotifNumber;
    public SpriteRenderer LoginSprite;
    public SpriteRenderer baseSprite;

    private bool isLoggingIn;

    void Awake()
    {
        SocialBarController socialBarController = FindObjectOfType<SocialBarController>();
       
        if (socialBarController)
        {
            // Takes the position of the social bar's GooglePlayServices button when a
            // SocialBarController exists in the scene.
            transform.position = socialBarController.GooglePlayServices.gameObject.transform.position;
        }

        // Switches to inbox mode only if already logged in; otherwise Start sets login mode.
        SetInboxMode();
        
        if (NotifNumber)
        {
            NotifNumber.SetActive(false);
        }
    }

    void OnEnable()
    {
        SocialRequestsManager.OnRequestsUpdate += HandleRequestsUpdate;

        if (Singleton<SocialManager>.Instance.IsLoggedInVisual)
        {
            // Requests are fetched only for a user who is already logged in.
            Singleton<SocialRequestsManager>.Instance.FetchPendingRequests(null);
        }

        SocialManager.OnFacebookLogin += HandleOnFacebookLogin;
    }

    void OnDisable()
    {
        SocialRequestsManager.OnRequestsUpdate -= HandleRequestsUpdate;
        SocialManager.OnFacebookLogin -= HandleOnFacebookLogin;
    }

    // Use this for initialization
    void Start()
    {
        InboxButton = GetComponent<MAButton>();
        InboxButton.OnClicked += HandleOnClicked;

        if (!Singleton<SocialManager>.Instance.IsLoggedInVisual)
        {
            SetLoginMode();

            // The gem hint shows only until the saved ReceivedGemsForLoggingIn flag is set.
            if (!UserData.GetValueBool("ReceivedGemsForLoggingIn", false))
            {
                GemCount.SetActive(true);
            }
        }
    }

    void HandleOnFacebookLogin(bool isSuccess)
    {
        if (isLoggingIn)
        {
            UIUtils.HideLoading();
        }

        if (isSuccess)
        {
            SetInboxMode();
        }
        else
        {
            SetLoginMode();

            // The error popup is shown only for a login this button started, and only when the
            // network is reachable.
            if (AppHelper.IsNetworkReachable && isLoggingIn)
            {
                NativeNotification.Show("Sorry...", "Connection error\nPlease try again later.");
            }
        }

        if (isSuccess)
        {
            GemCount.SetActive(false);
        }

        isLoggingIn = false;
    }

    private void HandleOnClicked(GameObject gameObject)
    {
        Singleton<AnalyticsManager>.Instance.Track("map_inbox_clicked");

        if (!Singleton<SocialManager>.Instance.IsLoggedInVisual)
        {
            UIUtils.ShowLoading();

            isLoggingIn = true;
            Singleton<SocialManager>.Instance.Login("inbox");
        }
        else
        {
            Singleton<ActionManager>.Instance.HandleActionSynced((onComplete) =>
            {
                FacebookRequestsController.ShowPop(InboxPopup.MessageWindowType.Inbox, "inbox", onComplete);
            });
        }
    }

    private void SetLoginMode()
    {
        LoginSprite.gameObject.SetActive(true);
        baseSprite.gameObject.SetActive(false);
    }

    private void SetInboxMode()
    {
        if (Singleton<SocialManager>.Instance.IsLoggedInVisual)
        {
            LoginSprite.gameObject.SetActive(false);
            baseSprite.gameObject.SetActive(true);
        }
    }

    void HandleRequestsUpdate()
    {
        foreach (GameObject obj in MapInboxChildren)
        {
            obj.SetActive(true);
        }

        LoginSprite.gameObject.SetActive(false);
        baseSprite.gameObject.SetActive(true);

        // Enables the collider because any requests update puts the button in inbox mode.
        GetComponent<Collider>().enabled = true;

        if (Singleton<SocialRequestsManager>.Instance.GetPendingInboxRequetsAmount() > 0)
        {
            NotifNumber.SetActive(true);
            GetComponentInChildren<tk2dTextMesh>().text = Singleton<SocialRequestsManager>.Instance.GetPendingInboxRequetsAmount().ToString();
        }
        else
        {
            NotifNumber.SetActive(false);
        }
    }
}
