using UnityEngine;
using System.Collections.Generic;

public static class WhatsappInviteHelper 
{
	
	private const string WHATSAPP_URL_FORMAT = "whatsapp://send?text={0}";
	
	
	private const string DefaultUrl = "http://www.replacethis.com";
//-----------------------------------------------------
	
	public static void InviteByWhatsApp(string source) {
		Dictionary<string, string> trackingDictionary = new System.Collections.Generic.Dictionary<string, string>();
		trackingDictionary.Add("source", source);
		string inviteUrl = SettingsData.GetDefault("invite_url_whatsapp", DefaultUrl);
		// Message and URL are joined with a space, which gives "Click here to play: <url>" with
		// default settings.
		string inviteMessage = string.Format("{0} {1}", SettingsData.GetDefault("invite_message_whatsapp", "Click here to play:"), inviteUrl);
		// The message is escaped as one query value, so '#', '&' and '?' in it stay part of the text.
		string escapedURL = string.Format(WHATSAPP_URL_FORMAT, System.Uri.EscapeDataString(inviteMessage));
		// The check is run on the fully built link, so the outcome depends on the whatsapp scheme
		// being handled on the device.
		if (PlatformHelper.CanOpenURL(escapedURL)) {
			Singleton<AnalyticsManager>.Instance.Track("invite_whatsapp", trackingDictionary);
			Application.OpenURL (escapedURL);
		} else {
			Singleton<AnalyticsManager>.Instance.Track("invite_whatsapp_not_installed", trackingDictionary);
            NativeNotification.Show("Sorry...", "WhatsApp Messenger not installed");
		}
	}
}
