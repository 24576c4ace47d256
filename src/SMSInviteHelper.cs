using UnityEngine;
using System.Collections.Generic;

public static class SMSInviteHelper {
	
	#if UNITY_ANDROID
	private const string DefaultUrl = "http://www.replacethis.com";
	
//-----------------------------------------------------
	
	public static void InviteBySMS(string source) {
		Dictionary<string, string> trackingDictionary = new System.Collections.Generic.Dictionary<string, string>();
		trackingDictionary.Add("source", source);
		string inviteUrl = SettingsData.GetDefault("invite_url_sms", DefaultUrl);
		string inviteMessage = string.Format("{0} {1}", SettingsData.GetDefault("invite_message_sms", "Come play Wonderball Heroes with me:"), inviteUrl);
		Singleton<AnalyticsManager>.Instance.Track("invite_sms", trackingDictionary);

		using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{  
			AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"); 
			obj_Activity.Call ("inviteBySms", inviteMessage);
		}
	}
	#endif
}
