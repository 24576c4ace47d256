/*
 * Shows an inbox of requests in an additively loaded scene. ShowPop stores the message type and
 * callback in static fields, and Awake copies them into the InboxPopup and an instance field.
 * Closing pops the screen, destroys the holder and then runs the callback. Invite requests go to
 * the invites popup instead when the invite_gives_reward setting is 1.
 */
using UnityEngine;
using System;

public class FacebookRequestsController : MonoBehaviour
{
    private const string ScreenID="FacebookRequests";

    public GameObject ScreenHolder;
    public MAButton CloseButton;
    
    public InboxPopup Inbox;

    private Action onCompleteAction;

    static private InboxPopup.MessageWindowType messageType;
    static private Action onComplete;

    void OnEnable()
    {
        AppHelper.OnBackPressed+=HandleOnBackPressed;
        CloseButton.OnClicked+=HandleOnCloseClicked;
    }
    void OnDisable()
    {
        AppHelper.OnBackPressed-=HandleOnBackPressed;
        CloseButton.OnClicked-=HandleOnCloseClicked;
    }
    void Awake()
    {
        Inbox.Type = messageType;
        // The callback is copied at Awake, so a later ShowPop that changes the static field does
        // not change what this instance runs.
        onCompleteAction = onComplete;
    }

    void Start()
    {
        UIManager.PushScreen(ScreenID, false);
    }

    void Update()
    {
        
    }

    void HandleOnBackPressed()
    {
        HandleOnCloseClicked(null);
    }
    
    void HandleOnCloseClicked(GameObject gameObject)
    {
        UIManager.PopScreen();
        ScreenHolder.SetActive(false);
        Destroy(ScreenHolder);

        // The callback runs only on an explicit close or back press, not from OnDestroy.
        if(onCompleteAction != null)
            onCompleteAction();
    }
    
    static public void ShowPop(InboxPopup.MessageWindowType messageType, string source, Action onComplete=null)
    {
        if(messageType == InboxPopup.MessageWindowType.InviteFriends &&
        SettingsData.GetDefaultInt("invite_gives_reward", 0)==1)
        {
            FacebookInvitesController.ShowPop(source, onComplete);
            return;
        }
        
        // Nothing happens if this screen is already on top, which keeps a second copy of the scene
        // from loading.
        if(UIManager.TopScreen.Equals(ScreenID))
            return;
        
        FacebookRequestsController.messageType=messageType;
        FacebookRequestsController.onComplete=onComplete;
        
        InboxPopup.CurrentScreenSource = source;
        Application.LoadLevelAdditive(ScreenID);
    }
}
