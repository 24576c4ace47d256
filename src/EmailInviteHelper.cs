/*
 * Builds a mailto link that carries a configurable invite subject and body, records an
 * invite_email analytics event tagged with the caller's source, and hands the link to the platform
 * to open a mail composer.
 */
using UnityEngine;
using System.Collections.Generic;

public static class EmailInviteHelper {
	private const string EMAIL_URL_FORMAT = "mailto:?subject={0}&body={1}";

	
    private const string DefaultUrl = "http://www.replacethis.com";
//-----------------------------------------------------
    public static void InviteByEmail(string source)
    {
        Dictionary<string, string> trackingDictionary = new System.Collections.Generic.Dictionary<string, string>();

        trackingDictionary.Add("source", source);

        Singleton<AnalyticsManager>.Instance.Track("invite_email", trackingDictionary);

        string inviteTitle = SettingsData.GetDefault("invite_title_email", "Come play Wonderball Heroes");

        string inviteUrl = SettingsData.GetDefault("invite_url_email", DefaultUrl);

        string inviteMessage = string.Format("{0} {1}", SettingsData.GetDefault("invite_message_email", "Click here to play:"), inviteUrl);

        // Subject and body are escaped separately because each fills one query value; an unescaped
        // '&' or space in the message would split or break the body parameter.
        string escapedTitle = System.Uri.EscapeDataString(inviteTitle);

        string escapedBody = System.Uri.EscapeDataString(inviteMessage);

        string emailURL = string.Format(EMAIL_URL_FORMAT, escapedTitle, escapedBody);

		Application.OpenURL(emailURL);
    }
}
