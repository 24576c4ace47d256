using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json.Linq;

public static class FacebookInviteHelper
{

	private const string DefaultUrl = "http://www.replacethis.com";
    private static Dictionary<string, string> trackingDictionary;
//-----------------------------------------------------
    //This function is used to detect  if Facebook Messenger exists.
    private static bool canSendFacebookMessageAndroid(string name, string caption, string description, string link)
    {
        return AndroidUtil.Activity.Call<bool>("canSendFacebookMessage", name, caption, description, link);
    }
    //This function is used to Send a FBMessage throw Facebook Messenger if it exists.
    private static void sendFacebookMessageAndroid(string name, string caption, string description, string link)
    {
        AndroidUtil.Activity.Call("sendFacebookMessage", name, caption, description, link);
    }
//-----------------------------------------------------
    public static void InviteByFacebook(Action  onComplete) 
    {
        InviteByFacebook( string.Empty, onComplete);
    }

	public static void InviteByFacebook (string source, Action onComplete) 
	{
        if (trackingDictionary == null)
        {
            trackingDictionary = new System.Collections.Generic.Dictionary<string, string>();
        }
        else
        {
            trackingDictionary.Clear();
        }

        trackingDictionary.Add("source", source);
		string inviteUrl = SettingsData.GetDefault("invite_url_facebook", DefaultUrl);
		string inviteTitle = SettingsData.GetDefault("invite_title_facebook", "Come play Wonderball Heroes");
		string inviteMessage = SettingsData.GetDefault("invite_message_facebook", "Click here to play:");
		string inviteDescription = SettingsData.GetDefault("invite_description_facebook", "Click here to play:");

        bool isMessengerAppReady = CanSendFacebookMessage(inviteMessage, inviteTitle, inviteDescription, inviteUrl);
        
        if (isMessengerAppReady)
        {
			if (SettingsData.GetDefaultInt("invite_gives_reward", 0) == 1) 
			{
                Singleton<PengiClient>.Instance.GetInviteUrl(UserData.DeviceID, SettingsData.GetDefaultInt("gems_for_invite", 8),
                    (success, json) => { OnInviteUrlReady(success, json); onComplete(); });
			}
			else
			{
                Singleton<AnalyticsManager>.Instance.Track("invite_facebook", trackingDictionary);
				SendFacebookMessage(inviteMessage, inviteTitle, inviteDescription, inviteUrl);
				onComplete();
			}
        } 
        else
        {
            FacebookRequestsController.ShowPop(InboxPopup.MessageWindowType.InviteFriends, source, onComplete);
        }
	}
	

	private static void OnInviteUrlReady(bool success, string json)
	{
		string inviteUrl = SettingsData.GetDefault("invite_url_facebook", DefaultUrl);
		string inviteTitle = SettingsData.GetDefault("invite_title_facebook", "Come play Wonderball Heroes");
		string inviteMessage = SettingsData.GetDefault("invite_message_facebook", "Click here to play:");
		string inviteDescription = SettingsData.GetDefault("invite_description_facebook", "Click here to play:");
		if (success)
		{
			JObject jsonResp = JObject.Parse(json);
			var urlJValue = jsonResp["data"]["data"];
			if (urlJValue != null)
			{
				inviteUrl = urlJValue.ToString();
			}
		}
		else
		{
            MALog.ReportError("Failed to receive shortened invite URL", StackTraceUtility.ExtractStackTrace(), LogType.Exception);
			inviteUrl = SettingsData.GetDefault("invite_url_facebook", DefaultUrl);
		}
        Singleton<AnalyticsManager>.Instance.Track("invite_facebook", trackingDictionary);
		SendFacebookMessage(inviteMessage, inviteTitle, inviteDescription, inviteUrl);
	}

    private static bool CanSendFacebookMessage(string name, string caption, string description, string link)
    {

        if ( SettingsData.GetDefaultBool("can_use_messanger", true) == false)
        {
            return false;
        }

        bool toReturn = false;
        #if UNITY_ANDROID
        toReturn = canSendFacebookMessageAndroid(name, caption, description, link);

        #endif
        return toReturn;
    }

    private static void SendFacebookMessage(string inviteMessage, string inviteTitle, string inviteDescription, string inviteUrl)
    {
#if UNITY_ANDROID
        sendFacebookMessageAndroid(inviteMessage, inviteTitle, inviteDescription, inviteUrl);
		#endif

    }


}
